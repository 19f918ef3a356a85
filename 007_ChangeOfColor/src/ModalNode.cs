/*
 * Base for nodes on a scene's modal stack, which receive the keys and buttons the scene forwards
 * to its newest modal. A node stays until RemoveModal is set. Its next Update then asks the
 * SceneHandler to remove it, and AfterRemove restores the player state saved in
 * PreviousScenePlayerState.
 */
using MiveFen.GameObjects;
using Microsoft.Xna.Framework;
using MiveFen;
using Microsoft.Xna.Framework.Input;

namespace ChangeOfColor
{
    public abstract class ModalNode : MiveFen_2D_Object
    {
        bool m_removeModal = false;
        public bool RemoveModal
        {
            get { return m_removeModal; }
            set { m_removeModal = value; }
        }
        /// <summary>
        /// Writes to Remove are dropped until RemoveModal is true, so the node cannot be removed
        /// before it has been dismissed.
        /// </summary>
        public override bool Remove
        {
            get
            {
                return base.Remove;
            }
            set
            {
                if (RemoveModal)
                {
                    base.Remove = value;
                }
            }
        }

        PlayerStates m_previousScenePlayerState = PlayerStates.NONE;
        public PlayerStates PreviousScenePlayerState
        {
            get { return m_previousScenePlayerState; }
            set { m_previousScenePlayerState = value; }
        }

        public override void Update(GameTime gameTime)
        {
            if (RemoveModal)
            {
                ((SceneHandler)ManagerManager.GameManager.SceneHandler).RemoveModalNode(this);
            }


            base.Update(gameTime);
        }
        public override void AfterRemove()
        {
            ((ChangeOfColor_Game)ManagerManager.GameManager).ChangePlayerState(m_previousScenePlayerState);

            base.AfterRemove();
        }


        public abstract void ButtonPressed(Buttons button);
        public abstract void KeyPressed(Keys key);

        /// <summary>
        /// Does nothing unless overridden.
        /// </summary>
        public virtual void ReEnterFromModal()
        {
            
        }
    }
}
