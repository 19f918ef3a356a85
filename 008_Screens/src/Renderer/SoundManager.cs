using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Renderer
{
    /// <summary>
    /// Loads sound effects and plays the ones asked for on the game's Update, each after its
    /// delay. Update is skipped while the guide shows, so sounds wait with the game.
    /// </summary>
    public static class SoundManager
    {
        private class QueuedSound
        {
            public SoundEffect Effect;
            public float Volume;
            public float Pitch;
            public int Delay;
        }

        private static ContentManager s_content;
        private static List<QueuedSound> s_queue = new List<QueuedSound>();

        public static void Initialize(ContentManager content)
        {
            s_content = content;
            s_queue.Clear();
        }

        public static SoundEffect GetSoundEffect(string name)
        {
            return s_content.Load<SoundEffect>(name);
        }

        /// <summary>
        /// Queues a sound at a volume from 0 to 1 and a pitch from -1 to 1, to play after delay
        /// milliseconds.
        /// </summary>
        public static void AddSoundToPlay(SoundEffect effect, float volume, float pitch, int delay)
        {
            QueuedSound s = new QueuedSound();
            s.Effect = effect;
            s.Volume = volume;
            s.Pitch = pitch;
            s.Delay = delay;
            s_queue.Add(s);
        }

        public static void Update(TimeTracker gameTime)
        {
            for (int i = s_queue.Count - 1; i >= 0; i--)
            {
                QueuedSound s = s_queue[i];
                s.Delay -= gameTime.ElapsedMilli;
                if (s.Delay <= 0)
                {
                    s.Effect.Play(s.Volume, s.Pitch, 0);
                    s_queue.RemoveAt(i);
                }
            }
        }
    }
}
