/*
 * Gives the object a sprite whose only animation, "BASE", plays the glowing_particles texture,
 * loaded from the content manager named by the argument; InitWithContent must run before the
 * sprite is used.
 */
using MiveFen.GameObjects;
using MiveFen.Graphics;
using Microsoft.Xna.Framework;

namespace ChangeOfColor
{
    public class Glowing_lights:MiveFen_2D_Object
    {
        public virtual void InitWithContent(string content)
        {
            Sprite = new MiveFen_Sprite(0,0,100,75);

            Animation glowing_lights = new Animation();
            glowing_lights.SetupAnimation(content,"Textures/Backgrounds/glowing_particles", 125, 94, 250, 15, true);
            Sprite.AddAnimation("BASE", glowing_lights);
            Sprite.ChangeAnimation("BASE");

        }
    }
}
