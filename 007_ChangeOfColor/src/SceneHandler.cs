/*
 * Keeps the game's ordered list of scene names and turns an index into a running scene: LoadScene
 * creates a content manager named after the scene, records the index and builds the scene. Lobby
 * and tutorial switch at once, world and credits wait in ChangeToScene until their SequenceLoad
 * returns true in Update, and every other name goes to a LevelLoaderNode under the current scene's
 * root. Update also holds the scene still while its modal node has children, and the modal methods
 * save and restore the player state around a modal.
 */
using System.Collections.Generic;
using MiveFen;
using MiveFen.GameObjects;
using MiveFen.Managers;
using Microsoft.Xna.Framework;

namespace ChangeOfColor
{
    public class SceneHandler : MiveFen_SceneHandler
    {
        #region VARIABLES
        /// <summary>
        /// Positions in this list are what LoadScene, MoveToNextScene and Reload use; LOBBY is 0
        /// and WORLD is 1.
        /// </summary>
        private List<string> m_scenes = new List<string>();
        /// <summary>
        /// -1 means nothing loaded yet, so the first MoveToNextScene loads index 0.
        /// </summary>
        private int m_currentSceneIndex = -1;
        private bool m_fromContent = true;
        private bool m_sequenceLoad = false;
        #endregion

        #region PROPERTIES
        public List<string> Scenes
        {
            get { return m_scenes; }
            set { m_scenes = value; }
        }
        public bool FromContent
        {
            get { return m_fromContent; }
            set { m_fromContent = value; }
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor
        /// </summary>
        public SceneHandler() : base()
        {
            m_scenes.Add("LOBBY");
            m_scenes.Add("WORLD");
            m_scenes.Add("TUTORIAL");
            m_scenes.Add("CREDITS");
            m_scenes.Add("Levels/Upwards");
            m_scenes.Add("Levels/UpToDown");
            m_scenes.Add("Levels/WaterWheel");
            m_scenes.Add("Levels/OpenTheGaps");
            m_scenes.Add("Levels/ThingInTheMiddle");
            m_scenes.Add("Levels/MoveMyWorld");
            m_scenes.Add("Levels/MoveMyRectangle");
            m_scenes.Add("Levels/CakeOfLie");
            m_scenes.Add("Levels/BoxedIn");
            m_scenes.Add("Levels/Maze");
            m_scenes.Add("Levels/Swings");
            m_scenes.Add("Levels/Final");

            // An empty scene gives CurrentScene a Root, so a level loader node can be attached
            // before any real scene exists.
            CurrentScene = new MiveFen_Scene();
        }
        #endregion

        #region PUBLIC
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Update(GameTime gameTime)
        {
            // Check WorldScene load before Scene is really changed
            if (m_sequenceLoad && (ChangeToScene as BaseScene).SequenceLoad())
            {
                // Cleared before switching so the pending scene is changed to only once.
                m_sequenceLoad = false;
                ChangeScene(ChangeToScene, true);
            }

            if (CurrentScene is BaseScene)
            {
                // While the modal node has any child, only it is updated and base.Update is
                // skipped, so the scene under the modal stands still.
                if ((CurrentScene as BaseScene).ModalNode.NrOfChildren > 0)
                {
                    (CurrentScene as BaseScene).ModalNode.Update(gameTime);
                }
                else
                {
                    base.Update(gameTime);
                }
            }
            else
            {
                base.Update(gameTime);
            }
        }
        /// <summary>
        /// Load a scene
        /// </summary>
        /// <param name="index">index of the scene to load</param>
        public void LoadScene(int index)
        {
            // An index outside the list throws here, before the try block.
            string scene = m_scenes[index];
            try
            {
                string key = scene + "-Content";
                string rootDirectory =
                    ManagerManager.GameManager.Content.RootDirectory;
                // The key matches the ContentName that CreateScene gives lobby and tutorial
                // scenes, the scene name plus "-Content".
                ManagerManager.ContentManager.CreateAndAddContentManager(key, rootDirectory);
            }
            catch (System.Exception ex)
            {
                // A failed creation is swallowed: only the ContentName of a current Lobby or
                // LevelScene is emptied, and loading goes on.
                string name = ex.Message;
                if (CurrentScene is Lobby)
                    (CurrentScene as Lobby).ContentName =
                        string.Empty;
                else if (CurrentScene is LevelScene)
                    (CurrentScene as LevelScene).ContentName =
                        string.Empty;
            }
            m_currentSceneIndex = index;
            CreateScene(scene);
        }
        
        private void CreateScene(string scene)
        {
            switch (scene)
            {
                case "LOBBY":
                    Lobby lobby = new Lobby();
                    lobby.ContentName = scene + "-Content";
                    ChangeScene(lobby, true);
                    break;

                case "WORLD":
                    WorldScene worldScene = new WorldScene();
                    ChangeToScene = worldScene;
                    // Check before ChangeScene() is called
                    m_sequenceLoad = true;
                    break;

                case "CREDITS":
                    Credits credits = new Credits();
                    ChangeToScene = credits;

                    // Check before ChangeScene() is called
                    m_sequenceLoad = true;
                    break;
                case "TUTORIAL":
                    TutorialScene tutorial = new TutorialScene();
                    tutorial.ContentName = scene + "-Content";
                    ChangeScene(tutorial, true);
                    break;
                default:
                    LevelLoader loader =
                        new LevelLoader(scene + "-Content", scene, m_fromContent);
                    LevelLoaderNode loaderNode =
                        new LevelLoaderNode(loader);
                    CurrentScene.Root.AddNodeObjectToChildren(loaderNode);
                    break;
            }
        }
        /// <summary>
        /// Move to next scene
        /// </summary>
        public virtual void MoveToNextScene()
        {
            // From the last index the counter wraps to 0, so the next load is index 1, WORLD, not
            // LOBBY: with 16 names, index 15 (Levels/Final) leads to index 1.
            if (m_currentSceneIndex + 1 == m_scenes.Count)
                m_currentSceneIndex = 0;

            LoadScene(m_currentSceneIndex + 1);
        }
        /// <summary>
        /// Reloads the current scene
        /// </summary>
        public virtual void Reload()
        {
            // For a level, CreateScene only adds a loader node, so CurrentScene below is still the
            // scene being reloaded; when it is not a LevelScene the cast yields null and the
            // exception is caught and dropped.
            CreateScene(m_scenes[m_currentSceneIndex]);
            try
            { (CurrentScene as LevelScene).ContentName = string.Empty; }
            catch (System.Exception e)
            { string name = e.Message; }
        }

        public void AddModalNode(ModalNode node)
        {
            try
            {
                // The player state is saved on the node before switching to MODAL, so
                // RemoveModalNode can restore it.
                node.PreviousScenePlayerState = ((ChangeOfColor_Game)ManagerManager.GameManager).GetActivePlayer().State;
                (CurrentScene as BaseScene).ModalNode.AddNodeObjectToChildren(node);
                ((ChangeOfColor_Game)ManagerManager.GameManager).ChangePlayerState(PlayerStates.MODAL);
                // The node gets one update with a zero GameTime as soon as it is added.
                node.Update(new GameTime());
                ManagerManager.SoundManager.GetCue("PopUp").Play();
            }
            catch (System.Exception ex)
            {
                // Errors are only logged, so callers do not learn that the modal was not added.
                ManagerManager.LogManager.Log("Adding of ModalNode failed");
                ManagerManager.LogManager.Log(ex.Message);
            }
        }

        public void RemoveModalNode(ModalNode node)
        {
            try
            {
                (CurrentScene as BaseScene).ModalNode.RemoveNodeObjectFromChildren(node);
                node.AfterRemove();
                ((ChangeOfColor_Game)ManagerManager.GameManager).ChangePlayerState(node.PreviousScenePlayerState);
                ManagerManager.SoundManager.GetCue("PopDown").Play();
            }
            catch (System.Exception ex)
            {
                ManagerManager.LogManager.Log("Removing of ModalNode failed");
                ManagerManager.LogManager.Log(ex.Message);
            }
        }
        #endregion
    }
}
