using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
namespace MiveFen.GameObjects.Gui
{
    /// <summary>
    /// Root of a button menu. It holds MiveFen_NodeTreeButton children and sends navigation and
    /// actions to the one at Index. Unlike the button, it never checks for zero children, so every
    /// call needs at least one child.
    /// </summary>
    public class MiveFen_ButtonNodeTree : MiveFen_Node
    {
        public int Index
        {
            get { return m_index; }
        }
        private int m_index;

        public MiveFen_ButtonNodeTree()
            : base()
        {
        }
        public virtual void MoveNextButton()
        {
            // If the selected child is pressed, it handles navigation itself. Otherwise the
            // selection moves at this level and wraps at both ends.
            MiveFen_NodeTreeButton childButton = GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton;
            //If the child button is pressed let it move to next button
            //if not move to next button
            if (childButton.IsPressed)
            {
                childButton.MoveNextButton();
            }
            else
            {
                childButton.UnSelect();
                m_index += 1;
                if (m_index == NrOfChildren)
                {
                    m_index = 0;
                }
                (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).Select();
            }
        }
        public virtual void MovePreviousButton()
        {
            MiveFen_NodeTreeButton childButton = GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton;
            //If the child button is pressed let it move to previous button
            //if not move to previous button
            if (childButton.IsPressed)
            {
                childButton.MovePreviousButton();
            }
            else
            {
                childButton.UnSelect();
                m_index -= 1;
                if (m_index < 0)
                {
                    m_index = NrOfChildren -1;
                }
                (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).Select();
            }
        }
        /// <summary>
        /// Forwarded without any check, so the root itself is never pressed. Pressing is tracked by
        /// the children.
        /// </summary>
        public virtual void Pressed()
        {
            (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_Button).Pressed();
        }
        public virtual void UnPressed()
        {
            (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_Button).UnPressed();
        }
        /// <summary>
        /// Actions are dropped when the selected child is not pressed, because the root has no
        /// ParseAction of its own.
        /// </summary>
        public virtual void PerformAction(String action)
        {
            //If the selected child button is pressed, forward the order to it
            if ((GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).IsPressed)
            {
                (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).PerformAction(action);
            }
        }
        public virtual void PerformAction(String action, Object value)
        {
            //If the selected child button is pressed, forward the order to it
            if ((GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).IsPressed)
            {
                (GetNodeObjectFromChildrenAtIndex(m_index) as MiveFen_NodeTreeButton).PerformAction(action, value);
            }
        }
        /// <summary>
        /// The selection is restored after all children are entered and unselected, so only m_index
        /// stays selected.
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
        public virtual void SetIndex(int index)
        {
            // An index outside the range of children leaves the selection unchanged.
            if (index > -1 && index < NrOfChildren)
            {

                m_index = index;
                EnterChildren();
            }
        }

    }
}
