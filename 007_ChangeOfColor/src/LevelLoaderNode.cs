using MiveFen;
using MiveFen.GameObjects;

namespace ChangeOfColor
{
    public class LevelLoaderNode : MiveFen_Node
    {
        #region Fields

        private LevelLoader m_loader;

        #endregion

        public LevelLoaderNode(LevelLoader loader)
        {
            m_loader = loader;
        }

        #region Update
        /// <summary>
        /// Runs the loader each frame and changes to the loaded scene once loading is done
        /// </summary>
        /// <param name="gameTime">Current gametime</param>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // ExecuteLoad is called once per frame until it reports that loading is done. The node
            // then removes itself so the scene change is requested only once.
            if (m_loader.ExecuteLoad() == true)
            {
                Remove = true;
                MiveFen.ManagerManager.GameManager.SceneHandler.ChangeScene(m_loader.Scene, true);
            }

            base.Update(gameTime);
        }
        #endregion
    }
}
