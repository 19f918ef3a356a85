/*
 * Wraps one loaded sound effect with its playback settings. The constructor loads the sound
 * through the content manager. Callers either fire it directly with Play, or take an instance and
 * set it up themselves from GetVolume, GetLoop and GetRadius.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Framework.Audio
{
    internal class CSample
    {
        internal struct TParams
        {
            internal string     mFileName;
            internal float      mVolume;
            internal bool       mLoop;
            internal CGroup     mGroup;
            internal float      mRadius;
        }

        TParams             mParams;
        SoundEffect mSound;

        internal CSample(TParams param, ContentManager content)
        {
            mParams = param;
            mSound  = content.Load<SoundEffect>(param.mFileName);
        }

        internal SoundEffectInstance CreateInstance()
        {
            return mSound.CreateInstance();
        }

        private float GetGroupVolume()
        {
            // A null group counts as full volume; otherwise the sample's volume is multiplied by
            // the group's, so 0.8 in a group at 0.5 plays at 0.4.
            return mParams.mGroup == null ? 1.0f : mParams.mGroup.GetVolume();
        }

        internal bool Play()
        {
            return mSound.Play(mParams.mVolume * GetGroupVolume(), 0.0f, 0.0f);
        }

        internal float GetVolume()
        {
            return mParams.mVolume * GetGroupVolume();
        }

        internal bool GetLoop()
        {
            return mParams.mLoop;
        }

        internal float GetRadius()
        {
            return mParams.mRadius;
        }
    }
}
