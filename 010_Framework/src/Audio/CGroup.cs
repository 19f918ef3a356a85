/*
 * Holds one volume level that starts at 1 and is clamped to the range 0 to 1 on every set.
 */
using Framework;

namespace Framework.Audio
{
    internal class CGroup
    {
        private float mVolume;

        internal CGroup()
        {
            mVolume = 1;
        }

        internal float GetVolume()
        {
            return mVolume;
        }

        internal void SetVolume(float volume)
        {
            mVolume = CMathUtils.Clamp(volume, 0, 1);
        }
    }
}
