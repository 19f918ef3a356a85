/*
 * Builds and runs a pause menu shown as a modal node: a canvas covering 90% of the viewport, nine
 * text entries, three sliders and a row of control hints. Gamepad and keyboard input move a
 * selection index through the entries, and a beacon-shaded ball marks the selected one. Left and
 * right change the sliders on rows 4 to 6 and apply the new value to the game at once. Picking an
 * entry loads a scene, logs out, exits or opens the controls modal. Closing saves changed slider
 * values to the profile when one is logged in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.GameObjects;
using System.Collections.Generic;
using MiveFen;
using MiveFen.Graphics;
using MiveFen.GameObjects.Gui;
using MiveFen.PlayerUtils;
using Microsoft.Xna.Framework.Input;

namespace ChangeOfColor
{
    public class SettingsModal : ModalNode
    {
        /// <summary>
        /// Index into m_objects of the selected entry. Its values depend on the order in which
        /// SetupButtons adds entries, and Left, Right and Pick switch on those values.
        /// </summary>
        int m_selectionIndex = 0;
        public override void Init()
        {
            // The picker is a 15 by 15 ball whose BeaconShader draws the highlight.
            // MovePickerToIndex moves the shader's Position, not the object's own position.
            m_picker.Sprite = new MiveFen_Sprite(0, 0, 15, 15);
            Animation blankCanvasAnim = new Animation();
            blankCanvasAnim.SetupAnimation("Content", "Textures/Objects/ball");
            m_picker.Sprite.AddAnimation("BASE", blankCanvasAnim);
            m_picker.Sprite.ChangeAnimation("BASE");
            m_picker.Sprite.SetShader(new BeaconShader());
            (m_picker.Sprite.Shader as BeaconShader).Radius = 5;
            m_picker.Sprite.Color = Color.Black;
            AddNodeObjectToChildren(m_picker);

            // The canvas is 90% of the viewport in each axis, so a 1280 by 720 viewport gives a
            // 1152 by 648 canvas.
            m_size = new Rectangle(0, 0, (int)(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * .9f), (int)(ManagerManager.GameManager.GraphicsDevice.Viewport.Height * .9f));
            Sprite = new MiveFen_Sprite(m_size);

            Animation paperAnimation = new Animation();
            paperAnimation.SetupAnimation("Content", "Textures/MenuItems/blank_canvas");
            Sprite.AddAnimation("BASE", paperAnimation);
            Sprite.ChangeAnimation("BASE");

            Depth2D = 0.01f;
            // Centres the modal in the viewport; the children below are placed with signed offsets
            // around this position.
            Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * .5f, ManagerManager.GameManager.GraphicsDevice.Viewport.Height * .5f, 0);

            m_musicVolumeSlider.MaxValue = 1.0f;
            m_musicVolumeSlider.MinValue = 0.0f;
            m_musicVolumeSlider.Increment = 0.05f;
            // Both volume sliders start from the stored profile values, and Close compares them
            // against the same profile values to decide whether to save.
            m_musicVolumeSlider.Value = Profile.Data.MusicVolume;

            m_soundVolumeSlider.MaxValue = 1.0f;
            m_soundVolumeSlider.MinValue = 0.0f;
            m_soundVolumeSlider.Increment = 0.05f;
            m_soundVolumeSlider.Value = Profile.Data.SoundVolume;

            m_screenScaleSlider.MaxValue = 1.0f;
            m_screenScaleSlider.MinValue = 0.5f;
            m_screenScaleSlider.Increment = 0.01f;
            // The screen slider starts from the game's current post-process scale and is limited
            // to 0.5–1.0 in steps of 0.01. Close compares it with the profile's stored
            // ScreenScale, not with this starting value.
            m_screenScaleSlider.Value = (ManagerManager.GameManager as ChangeOfColor_Game).ScreenPostProcess.Scale;

            MiveFen_TextNode paused = new MiveFen_TextNode("Paused", "Content", "Fonts/MenuFont", 0, 0);
            paused.Position = new Vector3(0, m_size.Height * -0.4f, 0);
            paused.Color = Color.Black;
            AddNodeObjectToChildren(paused);

            MiveFen_2D_Object thumbstick = new MiveFen_2D_Object("Content", "Textures/MenuItems/Thumbstick", 25, 25);
            // The hint row sits at +0.4 of the canvas height and steps across in fractions of the
            // viewport width. Each label is placed 0.07 of the width to the right of its icon.
            thumbstick.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * -0.3f, m_size.Height * .4f, 0);
            AddNodeObjectToChildren(thumbstick);
            MiveFen_TextNode move = new MiveFen_TextNode("= Move", "Content", "Fonts/MenuFont_Small", (int)(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.1f), 0);
            move.Color = Color.Black;
            move.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * -0.23f, m_size.Height * .4f, 0);
            AddNodeObjectToChildren(move);

            MiveFen_2D_Object aB = new MiveFen_2D_Object("Content", "Textures/MenuItems/aButton", 25, 25);
            aB.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * -0.15f, m_size.Height * .4f, 0);
            AddNodeObjectToChildren(aB);
            MiveFen_TextNode select = new MiveFen_TextNode("= Select", "Content", "Fonts/MenuFont_Small", (int)(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.1f), 0);
            select.Color = Color.Black;
            select.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * -0.08f, m_size.Height * .4f, 0);
            AddNodeObjectToChildren(select);

            MiveFen_2D_Object bB = new MiveFen_2D_Object("Content", "Textures/MenuItems/bButton", 25, 25);
            bB.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0, m_size.Height * .4f, 0);
            AddNodeObjectToChildren(bB);
            MiveFen_TextNode goBack = new MiveFen_TextNode("= Go Back", "Content", "Fonts/MenuFont_Small", (int)(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.1f), 0);
            goBack.Color = Color.Black;
            goBack.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * .07f, m_size.Height * .4f, 0);
            AddNodeObjectToChildren(goBack);

            MiveFen_2D_Object backB = new MiveFen_2D_Object("Content", "Textures/MenuItems/backButton", 25, 25);
            backB.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * .15f, m_size.Height * .4f, 0);
            AddNodeObjectToChildren(backB);
            MiveFen_TextNode close = new MiveFen_TextNode("= Close", "Content", "Fonts/MenuFont_Small", (int)(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.1f), 0);
            close.Color = Color.Black;
            close.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * .22f, m_size.Height * .4f, 0);
            AddNodeObjectToChildren(close);

            // SetupButtons must run after m_size is set, because every entry position and text
            // width comes from it.
            SetupButtons();
        }

        /// <summary>
        /// Adds nine entries to m_objects in a fixed order, giving indices 0 Return to Game, 1
        /// Return to Gallery, 2 Log out profile, 3 Exit game, 4 Music Volume, 5 Sound Volume, 6
        /// Adjust Screen, 7 Credits and 8 Controls. Reordering these blocks changes what each case
        /// in Left, Right and Pick acts on.
        /// </summary>
        void SetupButtons()
        {
            // All entries share x at -20% of the canvas width, with rows from -0.3 to +0.32 of its
            // height. For a 1152 by 648 canvas that gives x = -230.4 and y from -194.4 to 207.36.
            float xposButt = (m_size.Width * -0.2f);
            MiveFen_TextNode gameText = new MiveFen_TextNode("Return to Game", "Content", "Fonts/MenuFont", Convert.ToInt32(m_size.Width * 0.5f), 0);
            gameText.Position = new Vector3(xposButt, -m_size.Height * .3f, 0);
            gameText.Alignment = OriginStates.CenterLeft;
            gameText.Color = Color.Black;
            m_objects.Add(gameText);
            AddNodeObjectToChildren(gameText);

            MiveFen_TextNode galleryText = new MiveFen_TextNode("Return to Gallery", "Content", "Fonts/MenuFont", Convert.ToInt32(m_size.Width * 0.5f), 0);
            galleryText.Position = new Vector3(xposButt, -m_size.Height * .22f, 0);
            galleryText.Alignment = OriginStates.CenterLeft;
            galleryText.Color = Color.Black;
            m_objects.Add(galleryText);
            AddNodeObjectToChildren(galleryText);

            MiveFen_TextNode logOutText = new MiveFen_TextNode("Log out profile", "Content", "Fonts/MenuFont", Convert.ToInt32(m_size.Width * 0.5f), 0);
            logOutText.Position = new Vector3(xposButt, -m_size.Height * .15f, 0);
            logOutText.Alignment = OriginStates.CenterLeft;
            logOutText.Color = Color.Black;
            m_objects.Add(logOutText);
            AddNodeObjectToChildren(logOutText);

            MiveFen_TextNode exitText = new MiveFen_TextNode("Exit game", "Content", "Fonts/MenuFont", Convert.ToInt32(m_size.Width * 0.5f), 0);
            exitText.Position = new Vector3(xposButt, -m_size.Height * .08f, 0);
            exitText.Alignment = OriginStates.CenterLeft;
            exitText.Color = Color.Black;
            m_objects.Add(exitText);
            AddNodeObjectToChildren(exitText);

            MiveFen_TextNode musicText = new MiveFen_TextNode("Music Volume", "Content", "Fonts/MenuFont", Convert.ToInt32(m_size.Width * 0.5f), 0);
            musicText.Position = new Vector3(xposButt, m_size.Height * .0f, 0);
            musicText.Alignment = OriginStates.CenterLeft;
            musicText.Color = Color.Black;
            m_objects.Add(musicText);
            AddNodeObjectToChildren(musicText);

            MiveFen_TextNode soundText = new MiveFen_TextNode("Sound Volume", "Content", "Fonts/MenuFont", Convert.ToInt32(m_size.Width * 0.5f), 0);
            soundText.Position = new Vector3(xposButt, m_size.Height * .08f, 0);
            soundText.Alignment = OriginStates.CenterLeft;
            soundText.Color = Color.Black;
            m_objects.Add(soundText);
            AddNodeObjectToChildren(soundText);

            MiveFen_TextNode screenText = new MiveFen_TextNode("Adjust Screen", "Content", "Fonts/MenuFont", Convert.ToInt32(m_size.Width * 0.5f), 0);
            screenText.Position = new Vector3(xposButt, m_size.Height * .16f, 0);
            screenText.Alignment = OriginStates.CenterLeft;
            screenText.Color = Color.Black;
            m_objects.Add(screenText);
            AddNodeObjectToChildren(screenText);

            MiveFen_TextNode creditText = new MiveFen_TextNode("Credits", "Content", "Fonts/MenuFont", Convert.ToInt32(m_size.Width * 0.5f), 0);
            creditText.Position = new Vector3(xposButt, m_size.Height * .24f, 0);
            creditText.Alignment = OriginStates.CenterLeft;
            creditText.Color = Color.Black;
            m_objects.Add(creditText);
            AddNodeObjectToChildren(creditText);


            MiveFen_TextNode controlsText = new MiveFen_TextNode("Controls", "Content", "Fonts/MenuFont", Convert.ToInt32(m_size.Width * 0.5f), 0);
            controlsText.Position = new Vector3(xposButt, m_size.Height * .32f, 0);
            controlsText.Alignment = OriginStates.CenterLeft;
            controlsText.Color = Color.Black;
            m_objects.Add(controlsText);
            AddNodeObjectToChildren(controlsText);


            // Each slider sits at +25% of the canvas width, on the same y as its entry (0, 0.08
            // and 0.16 of the height), lining up with rows 4, 5 and 6.
            m_musicVolumeSlider.Position = new Vector3(m_size.Width * .25f, m_size.Height * .0f, 0);
            AddNodeObjectToChildren(m_musicVolumeSlider);

            m_soundVolumeSlider.Position = new Vector3(m_size.Width * .25f, m_size.Height * .08f, 0);
            AddNodeObjectToChildren(m_soundVolumeSlider);

            m_screenScaleSlider.Position = new Vector3(m_size.Width * .25f, m_size.Height * .16f, 0);
            AddNodeObjectToChildren(m_screenScaleSlider);
        }

        MiveFen_2D_Object m_picker = new MiveFen_2D_Object();

        public override void Update(GameTime gameTime)
        {
            // While the picker object's own position is zero, each update moves the beacon onto
            // the selected entry by reading that entry's GlobalMatrix.
            if (m_picker.Position == Vector3.Zero)
                MovePickerToIndex();

            base.Update(gameTime);
        }

        /// <summary>
        /// Steps the selection up and wraps from the first entry to the last: with nine entries,
        /// index 0 goes to 8.
        /// </summary>
        void Up()
        {
            m_selectionIndex--;
            if (m_selectionIndex < 0) m_selectionIndex = m_objects.Count-1;
            MovePickerToIndex();
        }

        /// <summary>
        /// Steps the selection down and wraps past the last entry: from 8 the increment gives 9,
        /// which equals Count, so the index resets to 0.
        /// </summary>
        void Down()
        {
            m_selectionIndex++;

            if (m_selectionIndex == m_objects.Count) m_selectionIndex = 0;
            MovePickerToIndex();
        }

        Slider m_musicVolumeSlider = new Slider();
        Slider m_soundVolumeSlider = new Slider();
        Slider m_screenScaleSlider = new Slider();

        /// <summary>
        /// Only rows 4, 5 and 6 have sliders, so on any other row left does nothing. Each change
        /// goes straight to the game's music volume, sound volume or screen scale, before Close
        /// saves anything.
        /// </summary>
        void Left()
        {
            switch (m_selectionIndex)
            {
                case 4:
                    m_musicVolumeSlider.MoveDown();
                    ((ChangeOfColor_Game)ManagerManager.GameManager).MusicVolume.SetVolume(m_musicVolumeSlider.Value);
                    break;
                case 5:
                    m_soundVolumeSlider.MoveDown();
                    ((ChangeOfColor_Game)ManagerManager.GameManager).SoundVolume.SetVolume(m_soundVolumeSlider.Value);
                    break;
                case 6:
                    m_screenScaleSlider.MoveDown();
                    ((ChangeOfColor_Game)ManagerManager.GameManager).ScreenPostProcess.Scale = m_screenScaleSlider.Value;
                    break;   
                default:
                    break;
            }
        }
        /// <summary>
        /// Works like Left but calls MoveUp, and only the same three rows respond.
        /// </summary>
        void Right()
        {
            switch (m_selectionIndex)
            {
                case 4:
                    m_musicVolumeSlider.MoveUp();
                    ((ChangeOfColor_Game)ManagerManager.GameManager).MusicVolume.SetVolume(m_musicVolumeSlider.Value);
                    break;
                case 5:
                    m_soundVolumeSlider.MoveUp();
                    ((ChangeOfColor_Game)ManagerManager.GameManager).SoundVolume.SetVolume(m_soundVolumeSlider.Value);
                    break;
                case 6:
                    m_screenScaleSlider.MoveUp();
                    ((ChangeOfColor_Game)ManagerManager.GameManager).ScreenPostProcess.Scale = m_screenScaleSlider.Value;
                    break;
                default:
                    break;
            }
        }

        void Pick()
        {
            // Rows 4 to 6 have no case here, so picking a slider row does nothing.
            switch(m_selectionIndex)
            {
                case 0:
                    Close();
                    break;
                case 1:
                    // When the current scene is already a WorldScene, this entry does nothing and
                    // the modal stays open. Otherwise it loads scene 1 and closes.
                    if (!(ManagerManager.GameManager.SceneHandler.CurrentScene is WorldScene))
                    {
                        (ManagerManager.GameManager.SceneHandler as SceneHandler).LoadScene(1);

                        Close();
                    }
                    break;
                case 2:
                    // Close runs after LogOutProfile, so whether slider changes are saved depends
                    // on Profile.LoggedIn as it stands after the logout.
                    Profile.LogOutProfile();
                    (ManagerManager.GameManager.SceneHandler as SceneHandler).LoadScene(0);

                    Close();
                    break;
                case 3:
                    // Close still runs after Exit is requested, so changed settings can be saved
                    // and the abort sound is played.
                    ManagerManager.GameManager.Exit();
                    Close();
                    break;
                case 7:
                    (ManagerManager.GameManager.SceneHandler as SceneHandler).LoadScene(3);
                    Close();
                    break;
                case 8:
                    (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(new ControlsModal());
                    break;
            }
        }

        /// <summary>
        /// The Back button ends up in Close, the same as the B button.
        /// </summary>
        void UnPick()
        {
            Close();
        }

        void MovePickerToIndex()
        {
            // Takes the selected entry's world translation and places the beacon 20 units to its
            // left: an entry at (410, 360) puts the beacon at (390, 360). The index must lie in 0
            // to Count-1, which Up and Down keep.
            Vector3 currTrans = m_objects[m_selectionIndex].GlobalMatrix.Translation;
            (m_picker.Sprite.Shader as BeaconShader).Position = new Vector2(currTrans.X, currTrans.Y) - Vector2.UnitX * 20;
        }

        Rectangle m_size = Rectangle.Empty;
        List<MiveFen_2D_Object> m_objects = new List<MiveFen_2D_Object>();

        /// <summary>
        /// Marks the modal for removal, then saves only if at least one slider differs from the
        /// profile and a profile is logged in. Because the comparison is exact, any float other
        /// than the stored one counts as a change.
        /// </summary>
        void Close()
        {
            RemoveModal = true;

            bool settingsChanged = false;
            if (Profile.Data.ScreenScale != m_screenScaleSlider.Value)
            { settingsChanged = true; } //Screen Scale
            if (Profile.Data.MusicVolume != m_musicVolumeSlider.Value)
            { settingsChanged = true; }
            if (Profile.Data.SoundVolume != m_soundVolumeSlider.Value)
            { settingsChanged = true; }

            if (settingsChanged && Profile.LoggedIn)
            {
                Profile.SaveSettings(m_screenScaleSlider.Value, m_musicVolumeSlider.Value, m_soundVolumeSlider.Value);
            }

            // The MenuAbort cue plays on every close, including picks that load a scene or exit.
            ManagerManager.SoundManager.GetCue("MenuAbort").Play();
        }

        /// <summary>
        /// A and Start both pick, and Back and B both close; all other buttons are ignored.
        /// </summary>
        public override void ButtonPressed(Buttons button)
        {
            switch (button)
            {
                case Buttons.DPadUp:
                    Up();
                    break;
                case Buttons.DPadLeft:
                    Left();
                    break;
                case Buttons.DPadDown:
                    Down();
                    break;
                case Buttons.DPadRight:
                    Right();
                    break;
                case Buttons.A:
                case Buttons.Start:
                    Pick();
                    break;
                case Buttons.Back:
                    UnPick();
                    break;
                case Buttons.B:
                    Close();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Keyboard input follows the gamepad: WASD or the arrow keys move, Space or Enter pick,
        /// and Escape closes.
        /// </summary>
        public override void KeyPressed(Keys key)
        {
            switch (key)
            {
                case Keys.W:
                case Keys.Up:
                    Up();
                    break;
                case Keys.A:
                case Keys.Left:
                    Left();
                    break;
                case Keys.S:
                case Keys.Down:
                    Down();
                    break;
                case Keys.D:
                case Keys.Right:
                    Right();
                    break;
                case Keys.Space:
                case Keys.Enter:
                    Pick();
                    break;
                case Keys.Escape:
                    Close();
                    break;
                default:
                    break;
            }
        }
    }
}
