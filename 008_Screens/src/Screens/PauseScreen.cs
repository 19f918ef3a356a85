/*
 * Pause menu drawn on a menu ornament, with eight rows. The full game offers save, load and clear,
 * and the trial offers purchase, save and load; both then offer music and effects volume, showing
 * or hiding the parent's box, continue and quit. Choices that need confirmation or a slot hide the
 * ornament and open an OptionScreen. Its return string comes back through OnRegainFocus, which
 * either reopens the menu or sets one of the pending clear, load or save flags. Update carries out
 * a pending action once the parent reports all tree objects shown or the timeout runs out, then
 * closes; the same timeout bounds the closing animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using TreeDecorator;

using Renderer;

using ChristmasCombo;

namespace Screens
{
    class PauseScreen : Screen
    {
        private const float SELECTION_HEIGHT = 36;
        private Ornament    m_menuOrnament;
        RenderSprite   m_highlight;
        /// <summary>
        /// Zero-based row, from 0 to 7, matching the index in m_text.
        /// </summary>
        int m_iVerticalIndex;
        List<string> m_text;

        /// <summary>
        /// Chooses the trial row layout, and is cleared in Update once the game is no longer a
        /// trial.
        /// </summary>
        bool m_bIsTrial;

        TreeDecoratorScreen     m_parent;
        bool                    m_bClosingPause;
        PhysicsSimulator        m_simulation;

        /// <summary>
        /// Slot chosen in the OptionScreen slot picker (1 to 20) and passed to LoadTree or
        /// SaveOrnaments. It stays 0 until a picker sets it.
        /// </summary>
        int                     m_iSlot;

        /// <summary>
        /// At most one of these is set at a time, and while any is set HandleInput ignores all
        /// input.
        /// </summary>
        bool                    m_bLoad;
        bool                    m_bClear;
        bool                    m_bSave;

        SoundEffect             m_clickSound;
        SoundEffect             m_selectSound;

        /// <summary>
        /// Countdown reduced by gameTime.ElapsedMilli while an action is pending or the menu is
        /// closing. When it drops below zero, Update stops waiting on the parent or the ornament.
        /// </summary>
        const int TIMEOUT_TIME = 10000;
        int m_iTimeout;

        public PauseScreen(PhysicsSimulator sim, TreeDecoratorScreen parentScreen)
            : base(true, true, false)
        {
            m_iTimeout = TIMEOUT_TIME;
            m_clickSound = SoundManager.GetSoundEffect("sounds/click3");
            m_selectSound = SoundManager.GetSoundEffect("sounds/select");

            m_iSlot = 0;

            m_bLoad = false;
            m_bSave = false;
            m_bClear = false;

            m_simulation = sim;
            m_bClosingPause = false;
            m_parent = parentScreen;
            
            m_menuOrnament = new Ornament(GraphicGrabber.MENU_ORNAMENT_INDEX, new Vector2(500, 200), 2000, 361.0f, sim);
            m_menuOrnament.Show();

            m_highlight = SpriteManager.GetSprite("images/treeDecorator/menuOrnamentHighlight", m_menuOrnament.Position, 2001);
            PositionHighlight();

            // The highlight is placed in the constructor before this assignment; from then on
            // Update repositions it every frame.
            m_iVerticalIndex = 0;            

            m_text = new List<string>();

            if (Game1.IsTrial())
            {
                m_bIsTrial = true;
            }

            AssignText();
        }

        /// <summary>
        /// Called by an OptionScreen before it returns, so m_iSlot is set before OnRegainFocus sees
        /// "Save" or "Load".
        /// </summary>
        public void SetSlot(int i)
        {
            m_iSlot = i;
        }

        /// <summary>
        /// Rebuilds all eight labels from the current trial state, volumes and box state. It must
        /// be called after any of these change, or the menu shows stale text.
        /// </summary>
        void AssignText()
        {
            m_text.Clear();

            int iMusicCount = Game1.GetMusicVolume();
            int iSfxCount   = Game1.GetSFXVolume();
            
            // In trial mode every row from 0 to 2 shifts meaning: PURCHASE takes row 0, and CLEAR
            // TREE is not offered.
            if (m_bIsTrial)
            {
                m_text.Add("PURCHASE");
                m_text.Add("SAVE TREE");
                m_text.Add("LOAD TREE");                
                // The volume level runs from 0 to 10 and the trailing "0" turns it into a
                // percentage. For example, 5 gives "MUSIC: 50%", 10 gives "MUSIC: 100%", and 0
                // skips the number so it reads "MUSIC: 0%" rather than "00%".
                m_text.Add("MUSIC: " + (iMusicCount == 0 ? "" : iMusicCount.ToString()) + "0%");                
                m_text.Add("SFX: " + (iSfxCount == 0 ? "" : iSfxCount.ToString()) + "0%");
                // A box that is hiding, or fully hidden and not starting to show, offers SHOW BOX.
                // In every other state it offers HIDE BOX.
                if (m_parent.GetBox().IsHiding() || (m_parent.GetBox().IsFullyHidden() && !m_parent.GetBox().IsShowing()))
                {
                    m_text.Add("SHOW BOX");
                }
                else
                {
                    m_text.Add("HIDE BOX"); 
                }
                
                m_text.Add("CONTINUE");
                m_text.Add("QUIT");
            }
            else
            {
                m_text.Add("SAVE TREE");
                m_text.Add("LOAD TREE");
                m_text.Add("CLEAR TREE");
                m_text.Add("MUSIC: " + (iMusicCount == 0 ? "" : Game1.GetMusicVolume().ToString()) + "0%");
                m_text.Add("SFX: " + (iSfxCount == 0 ? "" : iSfxCount.ToString()) + "0%");
                if (m_parent.GetBox().IsHiding() || (m_parent.GetBox().IsFullyHidden() && !m_parent.GetBox().IsShowing()))
                {
                    m_text.Add("SHOW BOX");
                }
                else
                {
                    m_text.Add("HIDE BOX");
                }
                m_text.Add("CONTINUE");
                m_text.Add("QUIT");
            }
        }

        /// <summary>
        /// Resets the timeout so the hide animation gets the full wait before Update pops the
        /// screen.
        /// </summary>
        private void ClosePause()
        {
            m_iTimeout = TIMEOUT_TIME;
            m_bClosingPause = true;
            m_menuOrnament.Hide();
        }

        void PositionHighlight()
        {
            m_highlight.GetSpriteImage().Height = SELECTION_HEIGHT;
            // Uses the row index directly, without the offset OptionScreen adds. For example, row
            // 3 is centred at 85 + 108 = 193, so the bar's top edge is 175.
            m_highlight.GetSpriteImage().Y = (int)(VerticalPosition(m_iVerticalIndex) - SELECTION_HEIGHT / 2.0f);
            m_highlight.SurfaceScale = m_menuOrnament.GrowthScaleSize() * new Vector2(m_highlight.GetSpriteImage().Width, m_highlight.GetSpriteImage().Height);
            m_highlight.Rotation = m_menuOrnament.Sprite.Rotation;
            m_highlight.Position = GetOrnamentRelativePosition(m_iVerticalIndex, new Vector2());
        }

        Vector2 GetOrnamentRelativePosition(int verticalIndex, Vector2 modifier)
        {
            return m_menuOrnament.GetGlobalPosition(new Vector2(m_menuOrnament.Sprite.GetRenderSprite().SurfaceScale.X / 2.0f, m_menuOrnament.GrowthScaleSize() * VerticalPosition(verticalIndex)) + modifier);
        }

        float VerticalPosition(int verticalIndex)
        {            
            return 85.0f + (SELECTION_HEIGHT * verticalIndex);
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_menuOrnament.Draw(gameTime);

            m_highlight.Draw(gameTime);

            for (int i = 0; i < m_text.Count(); i++)
            {
                string str = m_text[i];
                // good old fashion string width manipulation.
                SceneRenderer.DrawString(fonts.Overlook_20, str, GetOrnamentRelativePosition(i, -new Vector2(SceneRenderer.GetStringWidth(fonts.Overlook_20, str), 54) * m_menuOrnament.GrowthScaleSize() / 2), Color.Black, new Vector2(m_menuOrnament.GrowthScaleSize()), true, m_menuOrnament.Sprite.Rotation);
            }            
        }


        public override void HandleInput(TimeTracker gameTime)
        {
            // Input is accepted only while the menu is fully open and nothing is pending, so a
            // second action cannot start during an animation, a save or a load.
            if (!m_bClosingPause && m_menuOrnament.IsFullyShown() && !m_bClear && !m_bLoad && !m_bSave)
            {

                // Start, Back and B all act like CONTINUE.
                if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex) || ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                {
                    ClosePause();
                }
                if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
                {
                    m_iVerticalIndex++;
                    // Navigation wraps across all eight rows; Down on row 7 returns to row 0.
                    if (m_iVerticalIndex > 7)
                    {
                        m_iVerticalIndex = 0;
                    }

                    SoundManager.AddSoundToPlay(m_clickSound, 1.0f, 0.0f, 0);
                }
                if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
                {
                    m_iVerticalIndex--;
                    if (m_iVerticalIndex < 0)
                    {
                        m_iVerticalIndex = 7;
                    }

                    SoundManager.AddSoundToPlay(m_clickSound, 1.0f, 0.0f, 0);
                }

                // Left and Right change a value only on the volume rows, but the click sound plays
                // on every row.
                if (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
                {
                    if (m_iVerticalIndex == 3)
                    {
                        LessMusic();
                    }
                    else if (m_iVerticalIndex == 4)
                    {
                        LessSound();
                    }
                    
                    SoundManager.AddSoundToPlay(m_clickSound, 1.0f, 0.0f, 0);
                }
                if (ControlManager.PressedRight(ControlManager.ActiveMenuIndex))
                {
                    if (m_iVerticalIndex == 3)
                    {
                        MoreMusic();
                    }
                    else if (m_iVerticalIndex == 4)
                    {
                        MoreSound();
                    }
                    
                    SoundManager.AddSoundToPlay(m_clickSound, 1.0f, 0.0f, 0);
                }               

                // The checks for rows 0, 1 and 2 are separate ifs, while rows 2 to 7 form one
                // else-if chain. Only one index is current, so exactly one branch applies per
                // press.
                if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                {
                    if (m_iVerticalIndex == 0)
                    {
                        if (m_bIsTrial)
                        {
                            Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
                        }
                        else
                        {
                            SpawnSaveScreen();
                        }
                    }
                    if (m_iVerticalIndex == 1)
                    {
                        if (m_bIsTrial)
                        {
                            m_menuOrnament.Hide();
                            // If the purchase completes, this dialog returns "SaveReturn", and
                            // OnRegainFocus then opens the save slot picker. Cancelling returns an
                            // empty string instead.
                            new OptionScreen("You must", "purchase in", "order to", "save", "", "PURCHASE", "CANCEL", true, true, "SaveReturn", m_simulation, null);                            
                        }
                        else
                        {
                            SpawnLoadScreen();
                        }
                        
                    }
                    if (m_iVerticalIndex == 2)
                    {
                        if (m_bIsTrial)
                        {
                            m_menuOrnament.Hide();
                            new OptionScreen("You must", "purchase in", "order to", "load", "", "PURCHASE", "CANCEL", true, true, "LoadReturn", m_simulation, null);
                        }
                        else if (m_parent.HasChangedSinceLastSave())
                        {
                            // YES returns "ClearReturn", which clears the tree. NO or cancel
                            // returns an empty string, which reopens the menu.
                            m_menuOrnament.Hide();
                            new OptionScreen("Tree has", "changed since", "last save. Are you", "sure you want to", "reset it?", "YES", "NO", true, false, "ClearReturn", m_simulation, null);
                        }
                        else
                        {
                            ClearTree();
                        }
                    }
                    else if (m_iVerticalIndex == 3)
                    {
                        MoreMusic();
                    }
                    else if (m_iVerticalIndex == 4)
                    {
                        MoreSound();
                    }
                    else if (m_iVerticalIndex == 5)
                    {
                        // show box.
                        if (m_parent.GetBox().IsFullyHidden())
                        {
                            // The box toggles only when it is fully hidden or fully shown; a press
                            // mid-animation does nothing. Labels are rebuilt so the row reads SHOW
                            // or HIDE correctly.
                            m_parent.GetBox().ShowBox();
                            AssignText();
                        }
                        else if (m_parent.GetBox().IsFullyShown())
                        {
                            m_parent.GetBox().HideBox();
                            AssignText();
                        }
                    }
                    else if (m_iVerticalIndex == 6)
                    {
                        // continue
                        ClosePause();
                    }
                    else if (m_iVerticalIndex == 7)
                    {
                        // Unsaved changes require a confirmation whose YES returns "QuitReturn".
                        // Otherwise the game exits at once.
                        if (m_parent.HasChangedSinceLastSave())
                        {
                            m_menuOrnament.Hide();
                            new OptionScreen("Tree has", "changed since", "last save. Are you", "sure you want to", "quit?", "YES", "NO", true, false, "QuitReturn", m_simulation, null);
                        }
                        else
                        {
                            Game1.ExitGame();
                        }
                    }

                    SoundManager.AddSoundToPlay(m_selectSound, 1.0f, 0.0f, 0);
                }
            }


        }

        void SpawnSaveScreen()
        {
            m_menuOrnament.Hide();
            // Passes this screen so the slot picker can call SetSlot before returning
            // "Save".
            new OptionScreen("Which slot", "do you wish", "to save to?", "", "", "", "", false, false, "Save", m_simulation, this);
        }

        void SpawnLoadScreen()
        {
            m_menuOrnament.Hide();
            // Returns "Load" after the picker has called SetSlot. Cancelling returns an empty
            // string, which reopens the menu.
            new OptionScreen("Which slot", "do you wish", "to load from?", "", "", "", "", false, false, "Load", m_simulation, this);
        }

        /// <summary>
        /// Only marks the clear as pending. Update performs it once the parent reports all tree
        /// objects shown, or once the timeout runs out.
        /// </summary>
        void ClearTree()
        {
            m_bClear = true;
            m_iTimeout = TIMEOUT_TIME;
        }

        /// <summary>
        /// Maps the string returned by an OptionScreen to the next step. "SaveReturn" and
        /// "LoadReturn" come after a purchase, "ClearReturn" and "QuitReturn" come after YES, and
        /// "Save" and "Load" come from the slot pickers.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            if (applicatorInfo.Equals("SaveReturn"))
            {
                SpawnSaveScreen();
            }
            else if (applicatorInfo.Equals("LoadReturn"))
            {
                SpawnLoadScreen();
            }
            else if (applicatorInfo.Equals("ClearReturn"))
            {
                ClearTree();
            }
            else if (applicatorInfo.Equals("QuitReturn"))
            {
                Game1.ExitGame();
            }
            else if (applicatorInfo.Equals("Save"))
            {
                // The ornament stays hidden here; Update performs the save and then closes the
                // menu without showing it again.
                m_bSave = true;
                m_iTimeout = TIMEOUT_TIME;
            }
            else if (applicatorInfo.Equals("Load"))
            {
                m_bLoad = true;
                m_iTimeout = TIMEOUT_TIME;
            }
            else
            {

                // Any other string, including the empty one from cancel, NO or an OK message,
                // brings the menu back and re-enables input.
                m_menuOrnament.Show();
            }
        }

        void MoreMusic()
        {
            // Clamped to the range 0..10, so Right at 10 leaves the volume at 10, and Left at 0
            // leaves it at 0.
            Game1.SetMasterMusicVolume(Math.Min(10, Game1.GetMusicVolume() + 1));
            AssignText();
        }

        void LessMusic()
        {
            Game1.SetMasterMusicVolume(Math.Max(0, Game1.GetMusicVolume() - 1));
            AssignText();
        }

        void MoreSound()
        {
            Game1.SetMasterSFXVolume(Math.Min(10, Game1.GetSFXVolume() + 1));
            AssignText();
        }

        void LessSound()
        {
            Game1.SetMasterSFXVolume(Math.Max(0, Game1.GetSFXVolume() - 1));
            AssignText();
        }

        public override void Update(TimeTracker gameTime)
        {            
            // The countdown runs only while something is waiting, and ClosePause, ClearTree and
            // the Save or Load return each reset it to the full value.
            if (m_bClosingPause || m_bClear || m_bLoad || m_bSave)
            {
                m_iTimeout -= gameTime.ElapsedMilli;
            }

            if (m_bClear)
            {
                // Proceeds once the parent's tree objects are all shown, or after the timeout,
                // whichever comes first.
                if (m_parent.AllTreeObjectsShown() || m_iTimeout < 0)
                {
                    m_bClear = false;
                    m_parent.ClearTree();
                    ClosePause();
                }
            }

            if (m_bLoad)
            {
                if (m_parent.AllTreeObjectsShown() || m_iTimeout < 0)
                {
                    m_bLoad = false;
                    // get save device.
                    bool isRetrieving = false;
                    // When isRetrieving is true, device selection appears to be still pending, so m_bLoad is
                    // set again further down to retry on the next frame.
                    StorageDevice device = Game1.GetStorageDevice(out isRetrieving);
                    // if profile save device is there.
                    if (!isRetrieving && device != null && device.IsConnected)
                    {
                        // do load.
                        m_parent.LoadTree(m_iSlot);
                        // Closing is set directly instead of through ClosePause because the
                        // ornament is already hidden, left that way since the slot picker opened.
                        m_iTimeout = TIMEOUT_TIME;
                        m_bClosingPause = true;
                    }
                    else if (!isRetrieving)
                    {
                        // if device is not there, spawn new message warning.
                        new OptionScreen("Unable to", "find storage", "device or profile.", "", "", "OK", "", false, false, "", m_simulation, this);

                        // The OK dialog returns an empty string, so OnRegainFocus shows the menu
                        // again.
                        m_menuOrnament.Hide();
                    }
                    else if (isRetrieving)
                    {
                        // While the device is still being retrieved, the flag is set again so the
                        // check repeats next frame. The timeout keeps falling, so the wait
                        // condition stays met.
                        m_bLoad = true;
                    }
                }
            }

            if (m_bSave)
            {
                if (m_parent.AllTreeObjectsShown() || m_iTimeout < 0)
                {
                    m_bSave = false;
                    // get save device.
                    bool isRetrieving = false;
                    StorageDevice device = Game1.GetStorageDevice(out isRetrieving);
                    // if profile save device is there.
                    if (!isRetrieving && device != null && device.IsConnected)
                    {
                        // Any exception from the free-space check or from SaveOrnaments is caught
                        // and turned into an error message instead of ending the frame.
                        try
                        {
                            // check space.
                            // Saves only when more than 256,000 bytes (4 * 64 * 1000) are free.
                            if (device.FreeSpace > 4 * 64 * 1000)
                            {
                                // do save.
                                m_parent.SaveOrnaments(device, m_iSlot);
                                // As with loading, the timeout is reset so the close has its full
                                // wait before the screen is popped.
                                m_iTimeout = TIMEOUT_TIME;
                                m_bClosingPause = true;
                            }
                            else
                            {
                                // if space not enough, spawn new message warning.
                                new OptionScreen("Storage", "device is", "too low on", "space to save", "", "OK", "", false, false, "", m_simulation, this);

                                m_menuOrnament.Hide();
                            }
                        }
                        catch (Exception)
                        {
                            new OptionScreen("An error", "occurred while", "saving.", "", "", "OK", "", false, false, "", m_simulation, this);

                            m_menuOrnament.Hide();
                        }
                    }
                    else if (!isRetrieving)
                    {
                        // if device is not there, spawn new message warning.
                        new OptionScreen("Unable to", "find storage", "device or profile.", "", "", "OK", "", false, false, "", m_simulation, this);

                        m_menuOrnament.Hide();
                    }
                    else if (isRetrieving)
                    {
                        m_bSave = true;
                    }
                }
            }

            // Purchasing mid-pause switches the labels to the full-game layout on the next frame.
            if (m_bIsTrial)
            {
                if (!Game1.IsTrial())
                {
                    m_bIsTrial = false;
                    AssignText();
                }
            }

            m_menuOrnament.Update(gameTime);
            PositionHighlight();

            if (m_bClosingPause)
            {
                // The screen is popped once the ornament has fully hidden, or once the timeout has
                // run out even if the ornament has not.
                if (m_menuOrnament.IsFullyHidden() || m_iTimeout < 0)
                {
                    m_menuOrnament.Clear();
                    Game1.PopScreen("");
                }
            }
            
        }
    }
}
