/*
 * Builds a button sized 35% by 15% of the viewport, using the same texture for its selected and
 * unselected animations. Selection changes only the sprite's shader flag: Select turns the shader
 * off and UnSelect turns it on. Pressed does nothing, and Draw2D simply calls the base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MiveFen;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;
using MiveFen.Graphics;
using System;
using MiveFen.PlayerUtils;

namespace ChangeOfColor
{
    public class SettingsButton : MiveFen_NodeTreeButton
    {
        public override void Init()
        {
            // Convert.ToInt32 rounds to the nearest integer instead of truncating; e.g. 1280x720
            // gives 448x108.
            Sprite = new MiveFen_Sprite(0, 0, Convert.ToInt32(GameManager.GraphicsDevice.Viewport.Width * 0.35f), Convert.ToInt32(GameManager.GraphicsDevice.Viewport.Height * 0.15f));
            Animation idle = new Animation();

            idle.SetupAnimation("LOBBY-Content", "Textures/MenuItems/aButton");
            Sprite.AddAnimation("UNSELECTED", idle);
            Sprite.AddAnimation("SELECTED", idle);
            Sprite.ChangeAnimation("UNSELECTED");
        }

        public override void Pressed()
        {
        }

        public override void Draw2D()
        {
            base.Draw2D();
        }

        public override void Select()
        {
            Sprite.UseShader = false;
        }

        public override void UnSelect()
        {
            Sprite.UseShader = true;
        }
    }
}
