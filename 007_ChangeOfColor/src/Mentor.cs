/*
 * Builds the mentor's sprite as a 150 by 200 frame at the origin and registers four animations
 * under named keys, each loaded from the Content root. The sprite then starts on NORMAL, and other
 * code can switch states with ChangeAnimation using these keys.
 */
using MiveFen;
using MiveFen.GameObjects;
using MiveFen.PlayerUtils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using MiveFen.Graphics;

namespace ChangeOfColor
{
    public class Mentor : MiveFen_2D_Object
    {
        public override void Init()
        {
            Sprite = new MiveFen_Sprite(0, 0, 150, 200);

            Animation anim = new Animation();
            anim.SetupAnimation("Content", "Textures/Alain/mentor_normal");
            Sprite.AddAnimation("NORMAL", anim);

            // A new Animation is created for each key, so reusing the variable does not make the
            // keys share one instance.
            anim = new Animation();
            anim.SetupAnimation("Content", "Textures/Alain/mentor_glad");
            Sprite.AddAnimation("HAPPY", anim);

            anim = new Animation();
            anim.SetupAnimation("Content", "Textures/Alain/mentor_arg");
            Sprite.AddAnimation("ANGRY", anim);

            anim = new Animation();
            anim.SetupAnimation("Content", "Textures/Alain/mentor_besviken");
            // The key is spelled DISSAPOINTED, and any ChangeAnimation call must use that exact
            // spelling.
            Sprite.AddAnimation("DISSAPOINTED", anim);

            Sprite.ChangeAnimation("NORMAL");
        }
    }
}
