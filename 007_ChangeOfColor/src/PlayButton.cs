/*
 * Defines a menu button sized relative to the viewport that moves to the next scene when pressed.
 * Both selection states use the same texture, so selection is shown only by switching the sprite's
 * shader on or off.
 */
using System;
using MiveFen;
using MiveFen.GameObjects.Gui;
using MiveFen.GameObjects;
using MiveFen.PlayerUtils;
using MiveFen.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ChangeOfColor
{
    public class PlayButton : MiveFen_NodeTreeButton
    {
        public override void Init()
        {
            // Size is a quarter of the viewport width and 15 percent of its height. For a 1280 by
            // 720 viewport this gives 320 by 108.
            Sprite = new MiveFen_Sprite(0, 0, Convert.ToInt32(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.25f), Convert.ToInt32(ManagerManager.GameManager.GraphicsDevice.Viewport.Height * 0.15f));

            Animation anim = new Animation();
            anim.SetupAnimation("LOBBY-Content", "Textures/MenuItems/aButton");

            Sprite.AddAnimation("UNSELECTED", anim);

            // The same Animation object is registered under both keys, so changing the animation
            // never changes the look.
            Sprite.AddAnimation("SELECTED", anim);
            Sprite.ChangeAnimation("UNSELECTED");
        }

        public override void Pressed()
        {
            ((SceneHandler)ManagerManager.GameManager.SceneHandler).MoveToNextScene();
        }

        public override void Select()
        {
            // Selecting turns the shader off and unselecting turns it on, so the shaded look marks
            // the unselected state.
            Sprite.UseShader = false; 
        }

        public override void UnSelect()
        {
            Sprite.UseShader = true;
        }
    }
}
