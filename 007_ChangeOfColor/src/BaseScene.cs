using System.Linq;
using Microsoft.Xna.Framework;
using MiveFen.GameObjects;
using MiveFen;
using MiveFen.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ChangeOfColor
{
    /// <summary>
    /// Scene with fade hooks, content unloading and a stack of modal overlays.
    /// </summary>
    public class BaseScene : MiveFen_Scene
	{
		/// <summary>
        /// DEFINES WHAT HAPPENS WHEN A KEY IS PRESSED
		/// </summary>
        public virtual void ModalAction(Keys key)
		{
            (ModalNode.GetNodeObjectFromChildrenAtIndex(ModalNode.NrOfChildren - 1) as ModalNode).KeyPressed(key);
        }
        
        /// <summary>
		/// DEFINES WHAT HAPPENS WHEN A BUTTON CLICKED
		/// </summary>
        public virtual void ModalAction(Buttons button)
		{
            (ModalNode.GetNodeObjectFromChildrenAtIndex(ModalNode.NrOfChildren - 1) as ModalNode).ButtonPressed(button);
        }

		MiveFen_Node m_modalNode = new MiveFen_Node();
		public MiveFen_Node ModalNode
		{
			get { return m_modalNode; }
		}

        string m_contentName = string.Empty;
        public string ContentName
        {
            get { return m_contentName; }
            set { m_contentName = value; }
        }

        PlayerStates m_playerState = PlayerStates.NONE;
        public PlayerStates PlayerState
        {
            get { return m_playerState; }
            set { m_playerState = value; }
        }

        bool m_isInitiated = false;
        bool m_hasEntered = false;
        public bool HasEntered
        {
            get { return m_hasEntered; }
        }
        /// <summary>
        /// INITS THE MENU,
        /// DOES THINGS LIKE FADE IN AND STUFF LIKE THAT
        /// </summary>
        /// <param name="gameTime">The gametime</param>
        /// <returns>TRUE IF MENU READY</returns>
        public override bool EnterSequence(GameTime gameTime)
        {
            // On the first entry, one Update runs before fading so the scene has a valid state to
            // draw.
            if (!m_isInitiated)
            {
                Update(gameTime);
                m_isInitiated = true;
            }

            m_hasEntered = FadeIn(gameTime);

            return m_hasEntered && base.EnterSequence(gameTime);
        }


        /// <summary>
        /// EXIT SEQUENCE OF MENU
        /// DOES THINGS LIKE FADE OUT AND STUFF LIKE THAT
        /// </summary>
        /// <param name="gameTime">The gametime</param>
        /// <returns>TRUE IF MENU IS READY TO ADIEU</returns>
        public override bool ExitSequence(GameTime gameTime)
        {
            // Content is unloaded only after the fade-out finishes.
            if (FadeOut(gameTime))
            {
                AfterRemove();

                return base.ExitSequence(gameTime);
            }

            return false;
        }
        /// <summary>
        /// Called after the menu has been removed
        /// (set to this.Remove = true) then this is called
        /// </summary>
        public override void AfterRemove()
        {
            // A scene without a content name has nothing of its own to unload.
            if (m_contentName != string.Empty)
            {
                ManagerManager.ContentManager.UnloadContentManager(m_contentName);
            }

            base.AfterRemove();
        }

        public override void Draw2D()
        {
            base.Draw2D();

            // Modals are drawn after the scene, so they appear on top of it.
            if (m_modalNode.NrOfChildren != 0)
            {
                m_modalNode.Draw2D();
            }
        }

		/// <summary>
		/// This function should handle the fading in of the menu
		/// </summary>
		/// <returns>True if fadedin</returns>
        public virtual bool FadeIn(GameTime gameTime)
        {
            return true;
        }
		/// <summary>
		/// This function should handle the fading out of the menu
		/// </summary>
		/// <returns>True if fadedout</returns>
        public virtual bool FadeOut(GameTime gameTime)
        {
            return true;
        }

        /// <summary>
        /// Called when reentering from modal
        /// </summary> 
        public virtual void ReEnterFromModal()
        {
            // Passes the re-entry only to the topmost modal, if any modal is open.
            if (m_modalNode.NrOfChildren > 0)
            {
                (m_modalNode.GetNodeObjectFromChildrenAtIndex(m_modalNode.NrOfChildren - 1) as ModalNode).ReEnterFromModal();
            }
        }

        public virtual bool SequenceLoad()
        {
            return true;
        }
    }
}
