/*
 * A short pause screen: it adds up frame time and, once at least 700 ms have passed, adds the
 * press-start screen and exits itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    class TransitionScreen : Screen
    {
        int timer = 0;
        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            timer += gameTime.ElapsedGameTime.Milliseconds;

            if (timer >= 700)
            {
                ScreenManager.AddScreen(new PressStartScreen(), null);
                ExitScreen();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
