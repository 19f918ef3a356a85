/*
 * Keeps one node tree for 3D objects and one for 2D objects, and runs both each frame. Update
 * walks both trees, Draw renders the 3D tree, and Draw2D renders the 2D tree through the graphics
 * manager's sorted draw list.
 */
using Microsoft.Xna.Framework;

using MiveFen.GameObjects;

namespace MiveFen.GameObjects
{
    public class MiveFen_Scene
    {
        //Variables
        private MiveFen_Node m_root = new MiveFen_Node(true);  //Root node for all 3d gameObjects 
        private MiveFen_Node m_root2D = new MiveFen_Node(false); //Same as above but for 2d objects 
        
        public MiveFen_Node Root
        {
            get { return m_root; }
            set { m_root = value; }
        }

        public MiveFen_Node Root2D
        {
            get { return m_root2D; }
            set { m_root2D = value; }
        }

        public MiveFen_Scene()
        {
            Init();
        }

        public virtual void Init()
        { }

        public virtual void Update(GameTime gameTime)
        {
            // The 3D tree updates before the 2D one; each root's Update rebuilds its matrices,
            // drops children marked Remove and recurses.
            m_root.Update(gameTime);
            m_root2D.Update(gameTime);
        }

        public virtual void Draw()
        {
            m_root.Draw();
        }

        public virtual void Draw2D()
        {
            // Nothing is drawn here directly: the 2D tree is walked first, and the drawing itself
            // is left to DrawSortedDrawList.
            Root2D.CollectDrawableNodes();
            ManagerManager.GraphicsManager.DrawSortedDrawList();
        }


        /// <summary>
        /// Both sequences return true at once, so the base scene has no enter or exit work to do.
        /// </summary>
        public virtual bool EnterSequence(GameTime gameTime)
        { return true; }
        public virtual bool ExitSequence(GameTime gameTime)
        { return true; }

        public virtual void AfterRemove()
        {
            m_root.AfterRemove();
            m_root2D.AfterRemove();
        }
    }
}
