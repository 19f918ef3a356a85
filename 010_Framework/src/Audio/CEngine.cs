using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Framework.Audio
{
    public static class CEngine
    {
        private static CSampleDictionary mSamples;
        private static CArray<CSource> mSources;
        private static ContentManager mContent;
        private static CArray<AudioListener> mListeners;
        private static bool mAllowResume;

        // ===========================================================================
        // Public interface
        // ===========================================================================
        // Used to initialize the engine
        public static void Init(ContentManager content, int numListeners)
        {
            // Initialize member variables
            // Sample dictionary for all sounds
            mSamples = null;
            // Sound sources currently handled by the engine
            mSources = new CArray<CSource>();
            // Content manager for loading sounds
            mContent = content;

            // Create audio listeners
            // Index of the listener to use is specified when inserting sounds to the engine
            numListeners = CMathUtils.Clamp(numListeners, 1, 10);
            mListeners = new CArray<AudioListener>();
            mAllowResume = true;
            for (int i = 0; i < numListeners; ++i)
                mListeners.Add(new AudioListener());

            // Default values
            SoundEffect.DistanceScale = 5.0f;
            SoundEffect.DopplerScale = 50.0f;
            SoundEffect.MasterVolume = 1.0f;
        }

        // Sets volume for all sounds
        public static void SetMasterVolume(float vol)
        {
            SoundEffect.MasterVolume = CMathUtils.Clamp(vol, 0.0f, 1.0f);
        }

        // Reads the given XML-File with a list of all sounds in it
        // Creates sample objects containing the wav-sound and its corresponding multiplier
        public static void LoadSampleDictionary(String fileName)
        {
            mSamples = new CSampleDictionary(fileName, mContent);
            mSamples.Read();
        }

        // Plays the given sample from the sample dictionary
        // This function is just a simple one-shot process: After playing it, the sound source will be destroyed
        // Use this istead of "CreateSoundSource()" for sounds without pitch requirements such as clicks, selects, etc.
        public static void PlaySound(String sampleName)
        {
            CSample sample = mSamples.GetSample(sampleName);
            if (sample != null)
                sample.Play();
        }

        public static void PlaySound3D(String sampleName, TVector3 position, int listenerIndex)
        {
            CSample sample = mSamples.GetSample(sampleName);
            if (sample != null)
            {
                // Out-of-range listener indices fall back to the nearest valid listener instead of
                // failing.
                listenerIndex = CMathUtils.Clamp(listenerIndex, 0, mListeners.Size() - 1);

                // Three dimensional one-shot sounds are owned by the engine and play only once (no need to store the object)
                CSource source = new CSource(sample, false, mListeners.Get(listenerIndex));
                // Not owned, so UpdateSources drops it once it has stopped.
                mSources.Add(source);
                source.Play3D(position);
            }
        }

        public static CSource CreateSoundSource(String sampleName, int listenerIndex)
        {
            CSample sample = mSamples.GetSample(sampleName);
            if (sample != null)
            {
                listenerIndex = CMathUtils.Clamp(listenerIndex, 0, mListeners.Size() - 1);

                // Owned by the caller, who must release it with DestroySoundSource; otherwise it
                // stays in the list.
                CSource source = new CSource(sample, true, mListeners.Get(listenerIndex));
                mSources.Add(source);
                return source;
            }

            return null;
        }

        public static void DestroySoundSource(ref CSource source)
        {
            if (!source.IsStopped())
                source.Stop();

            mSources.Remove(source);
            source = null;
        }

        public static void UpdateListener(int index, TVector3 pos, TVector3 dir)
        {
            if (index >= 0 && index < mListeners.Size())
            {
                // Flattened onto the horizontal plane, so listener pitch never affects panning.
                dir.mY = 0.0f;
                dir.Normalize();

                AudioListener listener = mListeners.Get(index);
                // Velocity is the displacement since the last update, not per second, so the
                // Doppler effect depends on how often this is called.
                listener.Velocity = pos.ToXnaVector3() - listener.Position;
                listener.Position = pos.ToXnaVector3();
                listener.Forward = dir.ToXnaVector3();
            }
        }

        public static TVector3 GetListenerPosition(int index)
        {
            TVector3 pos = new TVector3();
            if (index >= 0 && index < mListeners.Size())
                pos = new TVector3(mListeners.Get(index).Position);
            return pos;
        }

        public static void UpdateSources(TTime elapsed)
        {
            // The index only advances if no source was removed, so finished sounds can be removed without problems
            for (int i = 0; i < mSources.Size(); )
            {
                CSource source = mSources.Get(i);
                if (source.Is3D() && source.IsPlaying())
                    source.Update3D();
                
                // Remove finished sounds that are not owned by the calling code
                if (!source.IsOwned() && source.IsStopped())
                    mSources.RemoveAt(i);
                else
                    i++;
            }
        }

        // Pause/Resume all sounds
        public static void PauseAllSounds()
        {
            for (int i = 0; i < mSources.Size(); ++i)
            {
                CSource source = mSources.Get(i);
                if (source.IsPlaying())
                    source.Pause();
            }
        }

        public static void ResumeAllSounds()
        {
            // While resume is disallowed, paused sounds stay paused until it is allowed and this
            // is called again.
            if (mAllowResume)
            {
                for (int i = 0; i < mSources.Size(); ++i)
                {
                    CSource source = mSources.Get(i);
                    if (source.IsPaused())
                        source.Resume();
                }
            }
        }

        public static void AllowResume(bool allow)
        {
            mAllowResume = allow;
        }

        // Group related sounds control - like mute background music, etc.
        public static void SetGroupVolume(String name, float volume)
        {
            // Ignored until a sample dictionary has been loaded.
            if (mSamples != null)
                mSamples.SetGroupVolume(name, volume);
        }


    }
}
