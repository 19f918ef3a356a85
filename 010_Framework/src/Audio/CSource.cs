using Microsoft.Xna.Framework.Audio;

namespace Framework.Audio
{
    /// <summary>
    /// Controls XNA audio playback.
    /// </summary>
    public class CSource
    {
        /// <summary>
        /// Internal XNA audio source.
        /// </summary>
        private SoundEffectInstance mSoundInstance;

        /// <summary>
        /// The sample assigned to this source.
        /// </summary>
        private CSample mSample;

        /// <summary>
        /// Internal XNA object that controls the 3d position and velocity of this sample.
        /// </summary>
        private AudioEmitter mEmitter;

        /// <summary>
        /// The current listener.
        /// </summary>
        private AudioListener mListener;

        /// <summary>
        /// True if this source is owned by the manager. Owned sources will be automatically destroyed when not needed,
        /// so it's important to set not owned if you are going to keep a reference to the source.
        /// </summary>
        private bool mOwned;

        /// <summary>
        /// Current sample volume.
        /// </summary>
        private float mVolume;

        /// <summary>
        /// Default constructor for this class.
        /// </summary>
        /// <param name="sample">Sample assigned to this source.</param>
        /// <param name="owned">True if the source is owned by the manager.</param>
        /// <param name="listener">Current listener.</param>
        internal CSource(CSample sample, bool owned, AudioListener listener)
        {
            mSoundInstance = null;
            mSample = sample;
            mEmitter = null;
            mListener = listener;
            mOwned = owned;
            mVolume = 1;
        }

        /// <summary>
        /// Plays the sample.
        /// </summary>
        public void Play()
        {
            if (mSoundInstance == null)
            {
                // The instance is created lazily on first play and reused afterwards. Loop mode is
                // fixed at creation.
                mSoundInstance = mSample.CreateInstance();
                mSoundInstance.IsLooped = mSample.GetLoop();
            }
            // The effective volume is the sample volume times this source's volume, which is kept
            // in 0..1.
            mSoundInstance.Volume = mSample.GetVolume() * mVolume;
            mSoundInstance.Play();
        }

        /// <summary>
        /// Plays the sample if it's in range of the listener, and we are using 3d sound.
        /// </summary>
        /// <param name="position">Sample 3d position.</param>
        public void Play3D(TVector3 position)
        {
            // The emitter is updated even when the sound is not played, so the next velocity is
            // measured from this position.
            SetEmitterParams(position);
            bool play = true;
            // Looping samples always start. One-shot samples are skipped when the listener is at
            // or beyond the sample radius.
            if (!mSample.GetLoop())
            {
                float distToListener = (position.ToXnaVector3() - mListener.Position).Length();
                play = distToListener < mSample.GetRadius();
            }
            if (play)
            {
                if (mSoundInstance == null)
                {
                    mSoundInstance = mSample.CreateInstance();
                    mSoundInstance.IsLooped = mSample.GetLoop();
                }
                mSoundInstance.Volume = mSample.GetVolume() * mVolume;
                mSoundInstance.Apply3D(mListener, mEmitter);
                mSoundInstance.Play();
            }
        }

        /// <summary>
        /// Stops the sample playback.
        /// </summary>
        public void Stop()
        {
            if (mSoundInstance != null)
            {
                mSoundInstance.Stop();
            }
        }

        /// <summary>
        /// Pauses the sample.
        /// </summary>
        public void Pause()
        {
            if (mSoundInstance != null)
            {
                mSoundInstance.Pause();
            }
        }

        /// <summary>
        /// Resumes playback if paused.
        /// </summary>
        public void Resume()
        {
            if (mSoundInstance != null)
            {
                mSoundInstance.Volume = mSample.GetVolume() * mVolume;
                mSoundInstance.Resume();
            }
        }

        /// <summary>
        /// Returns true if the sample is playing.
        /// </summary>
        /// <returns></returns>
        public bool IsPlaying()
        {
            return mSoundInstance != null && mSoundInstance.State == SoundState.Playing;
        }

        /// <summary>
        /// Returns true if the sample is paused.
        /// </summary>
        /// <returns></returns>
        public bool IsPaused()
        {
            return mSoundInstance != null && mSoundInstance.State == SoundState.Paused;
        }

        /// <summary>
        /// Returns true if the sample is stopped.
        /// </summary>
        /// <returns></returns>
        public bool IsStopped()
        {
            // A source that has never played counts as stopped.
            return mSoundInstance == null || mSoundInstance.State == SoundState.Stopped;
        }

        /// <summary>
        /// Sets the sample playback volume.
        /// </summary>
        /// <param name="vol"></param>
        public void SetVolume(float vol)
        {
            mVolume = CMathUtils.Clamp(vol, 0, 1);
            if (mSoundInstance != null)
            {
                mSoundInstance.Volume = mSample.GetVolume() * mVolume;
            }
        }

        /// <summary>
        /// Sets the sample playback pitch.
        /// </summary>
        /// <param name="pitch"></param>
        public void SetPitch(float pitch)
        {
            if (mSoundInstance != null)
            {
                // Pitch is kept in -1..1. Calls made before the first Play have no effect.
                mSoundInstance.Pitch = CMathUtils.Clamp(pitch, -1, 1);
            }
        }

        /// <summary>
        /// Sets the sample 3d position and velocity. The velocity will be calculated automatically.
        /// </summary>
        /// <param name="position">New 3d position.</param>
        public void SetPosition(TVector3 position)
        {
            SetEmitterParams(position);
            if (mSoundInstance != null)
            {
                mSoundInstance.Apply3D(mListener, mEmitter);
            }
        }

        /// <summary>
        /// Sets the emitter position and velocity.
        /// </summary>
        /// <param name="position"></param>
        private void SetEmitterParams(TVector3 position)
        {
            if (mEmitter == null)
            {
                mEmitter = new AudioEmitter();
            }
            // Velocity is the position change since the last call, not per second. On the first
            // call the emitter starts at the origin, so the first velocity equals the position.
            mEmitter.Velocity = position.ToXnaVector3() - mEmitter.Position;
            mEmitter.Position = position.ToXnaVector3();
        }

        /// <summary>
        /// Returns true if this source is 3d.
        /// </summary>
        /// <returns></returns>
        public bool Is3D()
        {
            // A source becomes 3D on its first positional call and stays 3D.
            return mEmitter != null;
        }

        /// <summary>
        /// Returns true if this source is owned by the manager.
        /// </summary>
        /// <returns></returns>
        internal bool IsOwned()
        {
            return mOwned;
        }

        /// <summary>
        /// Recalculates the proper 3d panning. Must be called every frame if this is a 3d source.
        /// </summary>
        internal void Update3D()
        {
            if (mSoundInstance != null)
            {
                mSoundInstance.Apply3D(mListener, mEmitter);
            }
        }
    }
}
