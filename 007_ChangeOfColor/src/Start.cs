/*
 * A start marker object. Init gives it an empty sprite. When isEditor is true, SetupStart replaces
 * that sprite with one showing the start texture at depth 1; when false, it leaves the object
 * unchanged.
 */
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;
using MiveFen.Graphics;
using MiveFen;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;


namespace ChangeOfColor
{
    public class Start : BaseObject
    {
        // Methods
        #region Methods

        public override void Init()
        {
            this.Sprite = new MiveFen_Sprite();
        }

        /// <summary>
        /// The content argument names the content location the start texture is loaded from.
        /// </summary>
        public virtual void SetupStart(string content, bool isEditor)
        {
            if (isEditor)
            {
                this.Sprite = new MiveFen_Sprite();
                Depth2D = 1;

                // The width modifier is fixed at 0.1.
                SpriteWidthModifier = 0.1f;
                // The height modifier is the new sprite's width divided by the viewport height. It
                // is read before any animation is added, so it uses the freshly constructed
                // sprite's width.
                SpriteHeightModifier = Sprite.Width / (float)ManagerManager.GameManager.GraphicsDevice.Viewport.Height;

                Animation animation = new Animation();
                animation.SetupAnimation(content, "Textures/Objects/start");
                Sprite.AddAnimation("BASE", animation);
                // The "BASE" animation is selected right after it is added, so the sprite shows
                // the start texture.
                Sprite.ChangeAnimation("BASE");
            }
           

         

        }


        #endregion
    }
}
