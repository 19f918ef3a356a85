using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using MiveFen.GameObjects;
using MiveFen.Managers;
namespace MiveFen.GameObjects.Gui
{
    /// <summary>
    /// A button that can hold other buttons where selection of a "deeper button"
    /// will force the button node to select the button within it.
    /// </summary>
    public class MiveFen_NodeTreeButton : MiveFen_Button
    {
        /// <summary>
        /// Index of the selected child. Every child is assumed to be a MiveFen_NodeTreeButton,
        /// because the casts below are dereferenced without a null check.
        /// </summary>
        private int m_index;
        private bool m_pressed;
        
        public int Index
        {
            get {return m_index;}
            set { m_index = value;}
        }
        public bool IsPressed
        {
            get{return m_pressed;}
        }
        /// <summary>
        /// Navigation goes down the chain of pressed buttons. Only the deepest level that is not
        /// pressed moves its selection.
        /// </summary>
        public virtual void MoveNextButton()
        {
            if(NrOfChildren > 0)
            {
                MiveFen_NodeTreeButton childButton = GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton;
                //If the child button is pressed let it move to next button
                //if not move to next button
                if(childButton.IsPressed)
                {
                    childButton.MoveNextButton();
                }
                else
                {
                    childButton.UnSelect();
                    // Wraps forward. With 3 children, index 2 advances to 0.
                    m_index += 1;
                    if(m_index == NrOfChildren)
                    {
                        m_index = 0;
                    }
                    (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).Select();
                }
            }
        }
        public virtual void MovePreviousButton()
        {
            if(NrOfChildren > 0)
            {
                MiveFen_NodeTreeButton childButton = GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton;
                //If the child button is pressed let it move to previous button
                //if not move to previous button
                if(childButton.IsPressed)
                {
                    childButton.MovePreviousButton();
                }
                else
                {
                    childButton.UnSelect();
                    m_index -= 1;
                    // Wraps backward. With 3 children, index 0 becomes 2.
                    if(m_index < 0)
                    {
                        m_index = NrOfChildren -1;
                    }
                    (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).Select();
                }
            }

        }
        /// <summary>
        /// The first press on a button with children opens them. Later presses are passed to the
        /// selected child. A button with no children never becomes pressed here.
        /// </summary>
        public override void Pressed()
        {
            if (NrOfChildren > 0)
            {
                //If this button is pressed and there are children
                //let the child button handle the next call
                //if not, let this button be pressed
                if (IsPressed)
                {
                    (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).Pressed();
                }
                else
                {
                    m_pressed = true;
                    EnterChildren();
                }
            }
        }
        public override void UnPressed()
        {
            // Unpress closes the deepest open level first, so each call backs out one level.
            if (NrOfChildren > 0 && m_pressed)
            {
                //If the child button is pressed
                //let the child button handle the next call
                //if not, let this button be unpressed
                MiveFen_NodeTreeButton childButton = GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton;
                if (childButton.IsPressed)
                {
                    childButton.UnPressed();
                }
                else
                {
                    m_pressed = false;
                    ExitChildren();
                }
            }
        }
        public virtual void PerformAction(String action)
        {
            // Actions reach the deepest pressed button. A button that is not pressed, or that has
            // no children, handles the action itself through ParseAction.
            if (m_pressed && NrOfChildren > 0)
            {
                (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).PerformAction(action);
            }
            else
            {
                ParseAction(action);
            }
        }
        public virtual void PerformAction(String action, Object value)
        {
            if (m_pressed && NrOfChildren > 0)
            {
                (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).PerformAction(action, value);
            }
            else
            {
                ParseAction(action, value);
            }
        }

        /// <summary>
        /// Enters and unselects every child, then selects only the one at m_index. This leaves
        /// exactly one child selected.
        /// </summary>
        public virtual void EnterChildren()
        {
            for (int i = 0; i < NrOfChildren; i++)
            {
                (GetNodeObjectFromChildrenAtIndex(i) as MiveFen_NodeTreeButton).Enter();
                (GetNodeObjectFromChildrenAtIndex(i) as MiveFen_NodeTreeButton).UnSelect();
            }
            (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).Select();
        }
        public virtual void ExitChildren()
        {
            for (int i = 0; i < NrOfChildren; i++)
            {
                (GetNodeObjectFromChildrenAtIndex(i) as MiveFen_NodeTreeButton).Exit();
            }

        }
        public virtual void ParseAction(String action){ }
        public virtual void ParseAction(String action, Object value) { }
        /// <summary>
        /// Indices outside 0 to NrOfChildren-1 are ignored, not clamped. A valid index also
        /// re-enters all children.
        /// </summary>
        public virtual void SetIndex(int index)
        {
            if(index > -1 && index < NrOfChildren)
            {
              
                m_index = index;
                EnterChildren();
            }
        }
    }
}
