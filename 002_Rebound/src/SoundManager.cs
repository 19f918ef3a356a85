/*
 * The constructor loads all four effects at once, so it needs a ContentManager that can load the
 * Sounds assets. Each public method then plays one effect through Play.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Rebound
{
    /// <summary>
    /// The game's sound effects. Volumes run from 0 to 1; callers pass values scaled by impact
    /// speed.
    /// </summary>
    public class SoundManager
    {
        private SoundEffect slap;
        private SoundEffect wrong;
        private SoundEffect hit;
        private SoundEffect stomp;

        public SoundManager(ContentManager content)
        {
            slap = content.Load<SoundEffect>("Sounds/slap");
            wrong = content.Load<SoundEffect>("Sounds/wrong");
            hit = content.Load<SoundEffect>("Sounds/hit");
            stomp = content.Load<SoundEffect>("Sounds/stomp");
        }

        /// <summary>
        /// Slap and Stomp take their volume from the caller, while Wrong and Hit always play at
        /// full volume.
        /// </summary>
        public void Slap(float volume)
        {
            Play(slap, volume);
        }

        public void Wrong()
        {
            Play(wrong, 1.0f);
        }

        public void Hit()
        {
            Play(hit, 1.0f);
        }

        public void Stomp(float volume)
        {
            Play(stomp, volume);
        }

        private void Play(SoundEffect sound, float volume)
        {
            // Any volume outside 0 to 1 is clamped, so 1.4 plays at full volume and -0.2 plays
            // silent. Pitch and pan stay at 0, which gives normal pitch, centred.
            sound.Play(MathHelper.Clamp(volume, 0.0f, 1.0f), 0.0f, 0.0f);
        }
    }
}
