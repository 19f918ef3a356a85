/*
 * Drives a GUI button through enter and exit phases and selection animations. Enter or Exit sets
 * one phase flag and clears the other. Each Update then calls the matching Run...Sequence hook and
 * keeps that phase active for as long as the hook returns true, with the enter phase checked
 * first. Subclasses override the hooks to animate; the base versions finish at once, and the base
 * exit hides the button.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MiveFen.GameObjects.Gui
{
    public class MiveFen_Button : MiveFen_2D_Object
    {
        private bool m_runEnterSequence = false;
        private bool m_runExitSequence = false;

        public bool Entering
        {
            get { return m_runEnterSequence; }
        }
        public bool Exiting
        {
            get { return m_runExitSequence; }
        }

        public override void Update(GameTime gameTime)
        {
            //run the enter sequence
            if (m_runEnterSequence)
                m_runEnterSequence = RunEnterSequence(gameTime);

            //if we arent entering then make sure we check if we are exiting
            else if (m_runExitSequence)
                m_runExitSequence = RunExitSequence(gameTime);

            base.Update(gameTime);
        }

        public virtual void Enter()
        {
            m_runEnterSequence = true;
            m_runExitSequence = false;
            ShouldDraw = true;
        }

        /// <summary>
        /// Return true to keep the enter phase running next frame; returning false here ends it on
        /// the first Update.
        /// </summary>
        public virtual bool RunEnterSequence(GameTime gameTime)
        {
            return false;
        }

        public virtual void Exit()
        {
            m_runExitSequence = true;
            m_runEnterSequence = false;
        }

        /// <summary>
        /// Hides the button and ends the exit phase on the first Update, so an override that skips
        /// this leaves the button drawn.
        /// </summary>
        public virtual bool RunExitSequence(GameTime gameTime)
        {
            ShouldDraw = false;
            return false;
        }
        
        public virtual void Pressed()
        {
            
        }

        public virtual void UnPressed()
        {
           
        }

        public virtual void Select()
        {
            Sprite.ChangeAnimation("SELECTED");
        }

        public virtual void UnSelect()
        {
            Sprite.ChangeAnimation("UNSELECTED");
        }
    }
}
