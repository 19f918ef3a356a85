/*
 * Wraps XACT audio. Initialize creates one AudioEngine from an engine settings asset, and any
 * number of wave and sound banks are then loaded against that engine. Every bank load requires a
 * successful Initialize; otherwise it logs and throws. GetCue searches the sound banks in load
 * order and returns the first match. Update pumps the engine each frame once it is initialized.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace MiveFen.Managers
{
    public class MiveFen_SoundManager
    {
        private AudioEngine m_engine;
        private bool m_isInitialized;

        public AudioEngine Engine
        {
            get { return m_engine; }
        }
        public bool IsInitialized
        {
            get { return m_isInitialized; }
        }
        private List<SoundBank> m_soundBanks = new List<SoundBank>();
        private List<WaveBank> m_waveBanks = new List<WaveBank>();

        public MiveFen_SoundManager()
        {
        }

        public virtual void Initialize(string engineAsset)
        {
            try
            {
                // If the constructor throws, m_isInitialized stays false. The catch throws a new
                // Exception with a fixed message, so the original exception's type and message are
                // not passed to the caller.
                m_engine = new AudioEngine(engineAsset);
                m_isInitialized = true;
                ManagerManager.LogManager.Log("SoundEngine with name " + engineAsset + " created");
                
            }
            catch(Exception e)
            {
                string h = e.Message;
                ManagerManager.LogManager.Log("SoundEngine not found, wrong path maybe?");
                throw new Exception("SoundEngine not found, wrong path maybe?");
            }
        }

        public void LoadWaveBank(string waveBankAsset)
        {
            if (m_isInitialized)
            {
                // Kept in the list so the bank stays referenced for as long as the manager lives.
                m_waveBanks.Add(new WaveBank(m_engine, waveBankAsset));
                ManagerManager.LogManager.Log("Added WaveBank with name " + waveBankAsset);
            }
            else
            {
                ManagerManager.LogManager.Log("Wavebank with name " + waveBankAsset + " failed to load because soundEngine hasn't been loaded");
                throw new Exception("Cannot load sound cause soundengine not loaded");
            }
        }

        public void LoadStreamingWaveBank(string waveBankAsset, int offset, short size)
        {
            if (m_isInitialized)
            {
                // Creates a streaming wave bank from the given offset and packet size. The engine
                // is pumped once right away after adding it.
                m_waveBanks.Add(new WaveBank(m_engine, waveBankAsset, offset, size));
                m_engine.Update();
                ManagerManager.LogManager.Log("Streaming waveBank with name " + waveBankAsset + " loaded");
            }
            else
            {
                ManagerManager.LogManager.Log("Streaming Wavebank with name " + waveBankAsset + " failed to load because soundEngine hasn't been loaded");
                throw new Exception("Cannot load sound cause soundengine not loaded");
            }
        }

        public void LoadSoundBank(string soundBankAsset)
        {
            if (m_isInitialized)
            {
                m_soundBanks.Add(new SoundBank(m_engine, soundBankAsset));
                ManagerManager.LogManager.Log("SoundBank with name " + soundBankAsset + " loaded");
                
            }
            else
            {
                ManagerManager.LogManager.Log("SoundBank with name " + soundBankAsset + " failed to load");
                throw new Exception("Cannot load sound cause soundengine not loaded");
            }
        }

        public virtual Cue GetCue(string cueName)
        {
            // A bank's GetCue throws when the cue is not in that bank. That exception is swallowed
            // and the next bank is tried, so a name found in several banks resolves to the
            // earliest loaded one. With no banks loaded, the loop is skipped and the method logs
            // and throws.
            foreach (SoundBank sB in m_soundBanks)
            {
                try
                {
                    return sB.GetCue(cueName);
                }
                catch (Exception e)
                {
                    string m = e.Message;
                }
            }
            ManagerManager.LogManager.Log("Soundcue with name " + cueName + " wasn't found");
            throw new Exception("Cue not found in any of the loaded Soundbanks/WaveBanks");
        }

        public virtual AudioCategory GetCategory(string category)
        {
            // No initialization check here: before a successful Initialize, m_engine is null and
            // this call throws NullReferenceException.
            return m_engine.GetCategory(category);
        }

        public virtual void Update(GameTime gameTime)
        {
            if (m_isInitialized)
                m_engine.Update();
        }
    }
}
