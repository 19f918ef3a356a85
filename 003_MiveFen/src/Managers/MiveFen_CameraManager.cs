using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveFen.GameObjects;

namespace MiveFen.Managers
{
    /// <summary>
    /// Holds and changes between cameras using a key
    /// Holds the current 2DCamera for convenience
    /// </summary>
    public class MiveFen_CameraManager
    {
        #region Fields

        /// <summary>
        /// Dictionary with description(key) and camera
        /// </summary>
        Dictionary<String, MiveFen_Camera> m_cameras = new Dictionary<string, MiveFen_Camera>();

        /// <summary>
        /// The currently used camera
        /// </summary>
        MiveFen_Camera m_currentCamera;

        /// <summary>
        /// Convenience var for current 2DCamera
        /// </summary>
        MiveFen_2DCamera m_current2DCamera = new MiveFen_2DCamera();

        #endregion Fields

        #region Properties

        /// <summary>
        /// All cameras
        /// </summary>
        public Dictionary<String, MiveFen_Camera> Cameras
        {
            // The setter swaps in the caller's dictionary itself, so later adds or removes by the
            // caller show up here, and CurrentCamera keeps pointing at a camera from the old one.
            get { return m_cameras; }
            set { m_cameras = value; }
        }

        /// <summary>
        /// The currently used camera
        /// </summary>
        public MiveFen_Camera CurrentCamera
        {
            get { return m_currentCamera; }
        }

        /// <summary>
        /// Convenience var for current 2DCamera
        /// </summary>
        public MiveFen_2DCamera Current2DCamera
        {
            get { return m_current2DCamera; }
            set { m_current2DCamera = value; }
        }

        #endregion Properties

        /// <summary>
        /// Changes camera using the given key.
        /// Throws exception if key does not exist
        /// </summary>
        /// <param name="key"></param>
        public virtual void ChangeCamera(String key)
        {
            // Any failure from the indexer, including a null key or an unknown key, comes out as
            // the same generic exception and the original message is dropped.
            try { m_currentCamera = m_cameras[key]; }
            catch (Exception ex)
            {
                String error = ex.Message;
                throw new Exception("Camera(key) does not exist in Dictionary");
            }
        }

        /// <summary>
        /// Update current 2DCamera
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {
            // Only the 2D camera is updated; the camera chosen by ChangeCamera is never updated
            // here.
            m_current2DCamera.Update(gameTime);
        }
    }
}
