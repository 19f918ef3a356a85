/*
 * A static hub that holds one instance of each engine manager, plus a shared Random and frame
 * counter, in public static fields that all other code reads directly. CreateManagers must run
 * once with the game before anything touches these fields, because they stay null until then. It
 * can add gamer services, builds each manager and registers two content managers. Update ticks a
 * fixed set of managers once per frame, and CleanUp releases content, network and logging
 * resources.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using MiveFen.Managers;
using Microsoft.Xna.Framework;
using MiveFen.Tools;
using MiveFen.GameObjects;

namespace MiveFen
{
    public static class ManagerManager
    {
        #region Variables

        /// <summary>
        /// The game instance. Other classes reach the GraphicsDevice, viewport and default Content
        /// through this field.
        /// </summary>
        public static MiveFen_Game GameManager;
        public static MiveFen_ControllerManager ControllerManager;
        public static MiveFen_GraphicsManager GraphicsManager;
        public static MiveFen_CameraManager CameraManager;
        public static MiveFen_SoundManager SoundManager;
        public static MiveFen_VideoManager VideoManager;
        public static MiveFen_FileManager FileManager;
        public static MiveFen_LogManager LogManager;
        public static MiveFen_ContentManager ContentManager;
        public static MiveFen_NetworkManager NetworkManager;
        public static MiveFen_PhysicsManager PhysicsManager;
        public static Random Random;
        public static MiveFen_FPSCounter FPS;

        private static bool m_usesGamerServices;

        #endregion

        #region Method

        public static void CreateManagers(MiveFen_Game game, bool useGameServices, string loggName)
        {
            if (useGameServices){
                // Adding the component to the game's collection lets the game loop update it. The
                // flag records this for UsesGamerServices.
                game.Components.Add(new GamerServicesComponent(game));
                m_usesGamerServices = true;
            }
            GameManager = game;

            ControllerManager = new MiveFen_ControllerManager();
            GraphicsManager = new MiveFen_GraphicsManager();
            CameraManager = new MiveFen_CameraManager();
            SoundManager = new MiveFen_SoundManager();
            VideoManager = new MiveFen_VideoManager();
            LogManager = new MiveFen_LogManager(loggName);
            ContentManager = new MiveFen_ContentManager();
            PhysicsManager = new MiveFen_PhysicsManager();
            NetworkManager = new MiveFen_NetworkManager();
            // Content loading reads the "Content" and "MiveFen_Content" keys, so these two
            // managers must be registered before content is loaded.
            ContentManager.AddContentManager(GameManager.Content, "Content");
            // Maps the key "MiveFen_Content" to the "Content/MiveFen_Content" folder. The
            // implosion wave shader, for example, loads its effect through this key.
            ContentManager.CreateAndAddContentManager("MiveFen_Content", "Content/MiveFen_Content");
            Random = new Random();
            FPS = new MiveFen_FPSCounter();
            FileManager = new MiveFen_FileManager();
        }

        public static void CreateManagers(MiveFen_Game game, bool useGameServices)
        {
            // Passes "LOGG.logg" as the log name when the caller gives none.
            CreateManagers(game,useGameServices, "LOGG.logg");
        }

        /// <summary>
        /// Controller input is read first, so anything later in the frame sees this frame's input.
        /// The graphics manager then updates or drops post-process shaders before the camera
        /// rebuilds its matrices. The video and physics managers are not ticked here.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            ControllerManager.Update();
            GraphicsManager.Update(gameTime);
            SoundManager.Update(gameTime);
            CameraManager.Update(gameTime);
            NetworkManager.Update(gameTime);
            FPS.Update(gameTime);
        }

        /// <summary>
        /// The log manager is cleaned up last, so the content and network cleanups run while
        /// logging is still open.
        /// </summary>
        public static void CleanUp()
        {
            ContentManager.CleanUp();
            NetworkManager.CleanUp();
            LogManager.CleanUp();
        }
        #endregion
        #region Getters Setters

        /// <summary>
        /// Read-only. It is true only after CreateManagers was called with useGameServices set.
        /// </summary>
        public static bool UsesGamerServices
        {
            get { return m_usesGamerServices; }
        }
        #endregion
    }
}
