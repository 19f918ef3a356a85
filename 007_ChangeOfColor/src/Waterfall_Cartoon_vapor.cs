/*
 * A waterfall vapor decoration. InitWithContent gives it a 50x25 sprite playing the waterfall
 * animation. The animation starts at a randomly chosen frame, so separate copies need not animate
 * in step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using MiveFen.GameObjects;
using MiveFen.Graphics;
using MiveFen;

namespace ChangeOfColor
{
    public class Waterfall_Cartoon_vapor : MiveFen_2D_Object
    {
        #region Methods
        public virtual void InitWithContent(string content)
        {
            this.Sprite = new MiveFen_Sprite(0, 0, 50, 25);

            Animation animation = new Animation();
            animation.SetupAnimation(content, "Textures/Backgrounds/waterfall_cartoon", 320, 240, 25, 15, true);
            this.Sprite.AddAnimation("BASE", animation);
            this.Sprite.ChangeAnimation("BASE");
            // The frame count is read through CurrentAnimation, which is the animation just
            // selected by ChangeAnimation.
            animation.CurrentFrame = ManagerManager.Random.Next(this.Sprite.CurrentAnimation.NrFrames - 1);
        }


        #endregion
    }


}
