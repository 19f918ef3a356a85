/*
 * Shows a modal dialog on a menu ornament sprite: five lines of text followed by two option
 * labels, with either a highlight bar or a slot number marking the current choice. The constructor
 * arguments pick one of three modes. When istruefalse is true it is a two-way choice. When
 * istruefalse is false and opt1 is non-empty it is a single acknowledgement. Otherwise it is a
 * slot picker from 1 to 20 that reports the chosen slot through PauseScreen.SetSlot. HandleInput
 * only starts closing; Update keeps the highlight attached to the moving ornament and pops the
 * screen with m_returnData once the ornament is fully hidden.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerGames.FarseerPhysics;

using TreeDecorator;

using Renderer;

using ChristmasCombo;


using System.Collections.Generic;

namespace Screens
{
    class OptionScreen : Screen
    {
        /// <summary>
        /// Row pitch in ornament units; row n of the layout is centred at 85 + 36 * n.
        /// </summary>
        private const float SELECTION_HEIGHT = 36;
        private Ornament m_menuOrnament;
        RenderSprite m_highlight;
        /// <summary>
        /// One-based choice. In a two-way dialog, 1 means opt1 and 2 means opt2. In the slot picker
        /// it is the slot number itself.
        /// </summary>
        int m_iVerticalIndex;
        List<string> m_text;
        bool m_bIsTrial;
        bool m_bClosing;

        bool m_bIsTrueFalse;
        string m_returnData;

        /// <summary>
        /// Text form of m_iVerticalIndex, drawn in place of the highlight while the dialog is a
        /// slot picker.
        /// </summary>
        string m_CountText;

        bool m_bSpawnsPurchase;

        /// <summary>
        /// Receives SetSlot whenever a non-two-way dialog is confirmed, so it must be non-null in
        /// that mode; callers pass null only for two-way dialogs.
        /// </summary>
        PauseScreen m_pauseScreen;

        SoundEffect m_clickSound;
        SoundEffect m_selectSound;

        public OptionScreen
        (   
            string text1,
            string text2,
            string text3,
            string text4,
            string text5,
            string opt1,
            string opt2,
            bool istruefalse,
            bool spawnsPurchase,
            string returnData,
            PhysicsSimulator sim,
            PauseScreen scr
        )
            : base(true, true, false)
        {
            m_clickSound = SoundManager.GetSoundEffect("sounds/click3");
            m_selectSound = SoundManager.GetSoundEffect("sounds/select");

            m_pauseScreen = scr;
            m_bSpawnsPurchase = spawnsPurchase;
            m_bIsTrueFalse = istruefalse;
            m_returnData = returnData;
            m_bClosing = false;
            m_menuOrnament = new Ornament(GraphicGrabber.MENU_ORNAMENT_INDEX, new Vector2(500, 200), 2000,
                361.0f, sim);
            m_menuOrnament.Show();

            m_highlight = SpriteManager.GetSprite("images/treeDecorator/menuOrnamentHighlight", m_menuOrnament.Position, 2001);
            PositionHighlight();

            m_iVerticalIndex = 1;

            m_CountText = m_iVerticalIndex.ToString();


            m_text = new List<string>();

            // Remembers trial state at creation so Update can notice when a purchase completes
            // while this dialog is open.
            if (Game1.IsTrial())
            {
                m_bIsTrial = true;
            }

            // The order is the draw order: rows 0 to 4 are the text lines and rows 5 and 6 are the
            // options, so m_text[Count - 2] is always opt1.
            m_text.Add(text1);
            m_text.Add(text2);
            m_text.Add(text3);
            m_text.Add(text4);
            m_text.Add(text5);
            m_text.Add(opt1);
            m_text.Add(opt2);
        }

        private void CloseDialog()
        {
            m_bClosing = true;
            m_menuOrnament.Hide();
        }

        void PositionHighlight()
        {
            m_highlight.GetSpriteImage().Height = SELECTION_HEIGHT;
            // The highlight sits four rows below the choice index, so choice 1 lands on row 5
            // (opt1). For example, index 1 gives VerticalPosition(5) = 85 + 180 = 265, and the top
            // edge is (int)(265 - 18) = 247.
            m_highlight.GetSpriteImage().Y = (int)(VerticalPosition(m_iVerticalIndex+4) - SELECTION_HEIGHT / 2.0f);
            m_highlight.SurfaceScale = m_menuOrnament.GrowthScaleSize() * new Vector2(m_highlight.GetSpriteImage().Width, m_highlight.GetSpriteImage().Height);
            m_highlight.Rotation = m_menuOrnament.Sprite.Rotation;
            m_highlight.Position = GetOrnamentRelativePosition(m_iVerticalIndex+4, new Vector2());
        }

        Vector2 GetOrnamentRelativePosition(int verticalIndex, Vector2 modifier)
        {
            // Takes the horizontal centre of the ornament sprite and the scaled row height, adds
            // the caller's offset, and converts the result to world space through the ornament.
            return m_menuOrnament.GetGlobalPosition(new Vector2(m_menuOrnament.Sprite.GetRenderSprite().SurfaceScale.X / 2.0f, m_menuOrnament.GrowthScaleSize() * VerticalPosition(verticalIndex)) + modifier);
        }

        float VerticalPosition(int verticalIndex)
        {
            return 85.0f + (SELECTION_HEIGHT * verticalIndex);
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_menuOrnament.Draw(gameTime);
            // The highlight is drawn for two-way dialogs and single-option messages. Only the slot
            // picker, whose opt1 is empty, shows the number instead.
            if (m_bIsTrueFalse || (!m_bIsTrueFalse && !m_text[m_text.Count - 2].Equals("")))
            {
                m_highlight.Draw(gameTime);
            }
            else
            {
                // The number is drawn on row 2 and shifted left by half its scaled width, so it
                // appears centred.
                SceneRenderer.DrawString(fonts.Overlook_28, m_CountText, GetOrnamentRelativePosition(2, -new Vector2(SceneRenderer.GetStringWidth(fonts.Overlook_28, m_CountText), 0) * m_menuOrnament.GrowthScaleSize() / 2), Color.Black, new Vector2(m_menuOrnament.GrowthScaleSize()), true, m_menuOrnament.Sprite.Rotation);
            }

            for (int i = 0; i < m_text.Count(); i++)
            {
                // Each line is offset by half its scaled width and by half of 54 upward, which
                // centres it horizontally and lifts it onto its row.
                string str = m_text[i];
                // good old fashion string width manipulation.
                SceneRenderer.DrawString(fonts.Overlook_20, str, GetOrnamentRelativePosition(i, -new Vector2(SceneRenderer.GetStringWidth(fonts.Overlook_20, str), 54) * m_menuOrnament.GrowthScaleSize() / 2), Color.Black, new Vector2(m_menuOrnament.GrowthScaleSize()), true, m_menuOrnament.Sprite.Rotation);
            }          
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (!m_bClosing)
            {

                if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                {
                    SoundManager.AddSoundToPlay(m_selectSound, 1.0f, 0.0f, 0);

                    // Cancelling clears the return data, so the screen underneath sees an empty
                    // string just as it would after choosing the second option.
                    m_returnData = "";
                    CloseDialog();
                }

                // Two choices for a two-way dialog, 20 slots for the picker, and one choice for a
                // message dialog with a non-empty opt1.
                int AMOUNT_OF_OPTIONS = 2;
                if (!(m_bIsTrueFalse))
                {
                    AMOUNT_OF_OPTIONS = 20;
                }

                if (!(m_bIsTrueFalse) && (!m_text[m_text.Count-2].Equals("")))
                {
                    AMOUNT_OF_OPTIONS = 1;
                }

                // Left and right also step through the slots outside two-way mode. The index wraps
                // within 1..AMOUNT_OF_OPTIONS; for example, Down on slot 20 goes back to 1.
                if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex) || (ControlManager.PressedRight(ControlManager.ActiveMenuIndex) && !(m_bIsTrueFalse)))
                {
                    m_iVerticalIndex++;
                    if (m_iVerticalIndex > AMOUNT_OF_OPTIONS)
                    {
                        m_iVerticalIndex = 1;
                    }

                    m_CountText = m_iVerticalIndex.ToString();
                    // With a single option the index cannot change, so no click is played.
                    if (AMOUNT_OF_OPTIONS != 1)
                    {
                        SoundManager.AddSoundToPlay(m_clickSound, 1.0f, 0.0f, 0);
                    }
                }
                if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex) || (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex) && !(m_bIsTrueFalse)))
                {
                    m_iVerticalIndex--;
                    if (m_iVerticalIndex < 1)
                    {
                        m_iVerticalIndex = AMOUNT_OF_OPTIONS;
                    }

                    m_CountText = m_iVerticalIndex.ToString();
                    if (AMOUNT_OF_OPTIONS != 1)
                    {
                        SoundManager.AddSoundToPlay(m_clickSound, 1.0f, 0.0f, 0);
                    }
                }

                if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) || ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
                {
                    SoundManager.AddSoundToPlay(m_selectSound, 1.0f, 0.0f, 0);

                    if (m_bIsTrueFalse)
                    {
                        if (m_iVerticalIndex == 1)
                        {
                            // The purchase screen opens while this dialog stays up. The dialog
                            // closes later from Update, if the trial ends, with its return data
                            // left intact.
                            if (m_bSpawnsPurchase)
                            {
                                Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
                            }
                            else
                            {
                                CloseDialog();
                            }
                        }
                        else if (m_iVerticalIndex == 2)
                        {
                            // Choosing the second option returns an empty string, which the caller
                            // treats the same as a cancel.
                            m_returnData = "";

                            CloseDialog();
                        }
                    }
                    else
                    {
                        // onto the "other" screen.
                        m_pauseScreen.SetSlot(m_iVerticalIndex);
                        // By this point the chosen index has been handed to the pause screen, so
                        // the slot is already set when the return data (for example "Save")
                        // arrives there.
                        CloseDialog();
                    }
                }
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            // Once a purchase ends the trial, a two-way dialog closes and keeps its return data.
            // For example, "SaveReturn" makes the pause screen go straight on to the save slot
            // picker.
            if (m_bIsTrial)
            {
                if (!Game1.IsTrial())
                {
                    m_bIsTrial = false;
                    if (m_bIsTrueFalse)
                    {
                        CloseDialog();
                    }
                }
            }

            m_menuOrnament.Update(gameTime);
            // Runs every frame because the ornament moves, grows and rotates while it shows and
            // hides.
            PositionHighlight();

            if (m_bClosing)
            {
                // The pop waits for the hide animation to finish, so the returned string is
                // delivered only after the ornament has disappeared.
                if (m_menuOrnament.IsFullyHidden())
                {
                    m_menuOrnament.Clear();
                    Game1.PopScreen(m_returnData);
                }
            } 
        }
    }
}
