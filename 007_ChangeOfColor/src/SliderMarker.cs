/*
 * Draws a 15×15 red ball marker with a beacon shader. Each Update copies the marker's world
 * translation into the shader so the glow follows the marker.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MiveFen.GameObjects;
using MiveFen;
using MiveFen.Graphics;
using ChangeOfColor;

namespace ChangeOfColor
{
    public class SliderMarker: MiveFen_2D_Object
    {
        public override void Init()
        {          
            Sprite = new MiveFen_Sprite(0, 0, 15, 15);
            Animation a = new Animation();
            a.SetupAnimation("Content", "Textures/Objects/ball");
            Sprite.AddAnimation("SLIDER", a);
            Sprite.ChangeAnimation("SLIDER");

            BeaconShader s = new BeaconShader();
            // Gives the marker a glow radius of 5.
            s.Radius = 5;
            Sprite.SetShader(s);
            Sprite.Color = Color.Red;
           
        }
        public override void Update(GameTime gameTime)
        {
            // The shader is updated only when one is attached, which avoids a null cast.
            if (Sprite.Shader != null)
            {
                Vector3 pos = GlobalMatrix.Translation;
                (Sprite.Shader as BeaconShader).Position = new Vector2(pos.X, pos.Y);
            }

            base.Update(gameTime);
        }
    }
}
