/*
 * Keeps an ordered list of menu buttons, tracks which one is selected, moves that selection with
 * the controller and activates the selected button. Each button added after the first gets the
 * previous one as its Parent, and the first button added starts selected. HandleInput moves the
 * selection through MoveNext and MovePrev, which skip disabled buttons and wrap at either end. It
 * also records, for that call only, whether the selection wrapped, which callers read through
 * JustFlippedUp and JustFlippedDown. Draw, Update, Enter and Exit pass the call on to every button
 * in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Screens
{
    class ButtonManager
    {
        /// <summary>
        /// Index into m_buttons of the selected button. It starts at 0, so the first button added
        /// is the selection, and -1 (set by Deselect) means nothing is selected.
        /// </summary>
        private int m_iActiveSelection;
        private List<Button> m_buttons;
        /// <summary>
        /// Each flag is true only after the HandleInput call in which the selection wrapped, and is
        /// cleared at the start of every HandleInput call.
        /// </summary>
        private bool m_bJustFlippedUp, m_bJustFlippedDown;

        public ButtonManager()
        {
            m_buttons = new List<Button>();
            m_bJustFlippedUp = false;
            m_bJustFlippedDown = false;
        }

        public void Enter()
        {
            for (int i = 0; i < m_buttons.Count; i++)
            {
                // Each button receives its own position in the list.
                m_buttons[i].Enter(i);
            }
        }

        public void Exit()
        {
            for (int i = 0; i < m_buttons.Count; i++)
            {
                m_buttons[i].Exit(i);
            }
        }

        public void AddButton(Button b)
        {
            if (m_buttons.Count > 0)
            {
                // Only the first button is selected when added, with true passed to Select; every
                // later one is linked to the button added before it.
                b.Parent = m_buttons.Last();
            }
            else
            {
                b.Select(true);
            }
            m_buttons.Add(b);
        }

        public void DisableButton(int index)
        {
            m_buttons[index].Disable();
            if (index == m_iActiveSelection)
            {
                // Moving off a selected button that has just been disabled keeps the selection on
                // an enabled one, because MoveNext's loop skips every disabled entry.
                MoveNext();
            }
        }

        public void EnableButton(int index)
        {
            m_buttons[index].Enable();
        }

        public int SelectedIndex { get { return m_iActiveSelection; } }
        /// <summary>
        /// Is -1 when the list is empty.
        /// </summary>
        public int MaxIndex { get { return m_buttons.Count() - 1; } }

        public void Draw(TimeTracker gameTime)
        {
            foreach(Button b in m_buttons)
            {
                b.Draw(gameTime);
            }
        }

        public bool IsMoving()
        {
            foreach (Button b in m_buttons)
            {
                if (b.IsMoving())
                {
                    return true;
                }
            }
            return false;
        }

        public void Update(TimeTracker gameTime)
        {
            foreach (Button b in m_buttons)
            {
                b.Update(gameTime);
            }
        }

        public void HandleInput(TimeTracker gameTime)
        {
            m_bJustFlippedDown = false;
            m_bJustFlippedUp = false;
            // A negative ActiveMenuIndex means no controller owns the menu yet, so the else branch
            // lets any detected input activate the current button.
            if (ControlManager.ActiveMenuIndex >= 0)
            {
                if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex) || 
                    ControlManager.PressedRight(ControlManager.ActiveMenuIndex))
                {
                    MoveNext();
                    // Landing on 0 after a forward move means the selection wrapped past the end.
                    // For example, with three buttons, pressing down on index 2 moves to 0 and
                    // sets JustFlippedUp.
                    if (m_iActiveSelection == 0)
                    {
                        m_bJustFlippedUp = true;
                    }
                    var effect = SoundManager.GetSoundEffect("sounds/menus/click2");
                    SoundManager.AddSoundToPlay(effect,.5f,0 ,0);
                }

                if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
                {
                    MovePrev();
                    // Landing on MaxIndex after a backward move means the selection wrapped past
                    // the start. For example, with three buttons, pressing up on 0 reaches 2 and
                    // sets JustFlippedDown.
                    if (m_iActiveSelection == MaxIndex)
                    {
                        m_bJustFlippedDown = true;
                    }
                    var effect = SoundManager.GetSoundEffect("sounds/menus/click3");
                    SoundManager.AddSoundToPlay(effect,.5f,0 ,0);
                }

                if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                {
                    m_buttons[m_iActiveSelection].Activate();
                }
            }
            else
            {
                if (ControlManager.DetectInput() >= 0)
                {
                    m_buttons[m_iActiveSelection].Activate();
                }
            }

        }

        public bool JustFlippedUp()
        {
            return m_bJustFlippedUp;
        }

        public bool JustFlippedDown()
        {
            return m_bJustFlippedDown;
        }

        /// <summary>
        /// Advances to the next enabled button and wraps past the end to 0. Starting from -1, the
        /// first step lands on 0.
        /// </summary>
        private void MoveNext()
        {
            int old = m_iActiveSelection;
            do
            {
                ++m_iActiveSelection;
                if (m_iActiveSelection >= m_buttons.Count())
                {
                    m_iActiveSelection = 0;
                }
            }while(m_buttons[m_iActiveSelection].Disabled);

            // The selection is only redrawn when the index actually moved; with a single enabled
            // button the loop returns to where it began. After Deselect, old is -1 and there is no
            // button to deselect.
            if (old != m_iActiveSelection)
            {
                if (old >= 0)
                {
                    m_buttons[old].Deselect();
                }
                m_buttons[m_iActiveSelection].Select(false);
            }
        }

        /// <summary>
        /// Works like MoveNext but backwards; starting from -1 the first step gives -2, which wraps
        /// to the last index.
        /// </summary>
        private void MovePrev()
        {
            int old = m_iActiveSelection;
            do
            {
                --m_iActiveSelection;
                if (m_iActiveSelection < 0)
                {
                    m_iActiveSelection = m_buttons.Count() - 1;
                }
            } while (m_buttons[m_iActiveSelection].Disabled);

            if (old != m_iActiveSelection)
            {
                if (old >= 0)
                {
                    m_buttons[old].Deselect();
                }
                m_buttons[m_iActiveSelection].Select(false);
            }
        }

        public void Deselect()
        {
            SelectIndex(-1);
        }

        /// <summary>
        /// Deselects the current button before switching, and passing -1 leaves nothing selected.
        /// The index is stored exactly as given.
        /// </summary>
        public void SelectIndex(int i)
        {
            if (m_iActiveSelection >= 0)
            {
                m_buttons[m_iActiveSelection].Deselect();
            }

            m_iActiveSelection = i;

            if (m_iActiveSelection >= 0)
            {
                m_buttons[m_iActiveSelection].Select(false);
            }
        }
    }
}
