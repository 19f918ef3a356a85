/*
 * Wraps an XACT audio engine, wave bank and sound bank, and drives three timed effects from
 * Update: the intro thunder fade, a looping ambient wind track, and a music autoplayer that cycles
 * through random songs. The public Turn…On/Off methods only set flags, steps and starting volumes.
 * The fading itself happens one step per Update call by raising or lowering XACT global variables.
 * Update therefore has to run every frame; it is also where audioEngine.Update is called, which
 * XACT needs in order to advance cue playback.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace The7Strains
{
    public class AudioManager : GameComponent
    {
        private const int fadeSpeed = 1;

        private AudioEngine audioEngine;
        private SoundBank soundBank;
        private WaveBank waveBank;

        private List<string> songs = new List<string>();
        private bool ambientSoundsPlaying;
        private bool ambientSwitchingOff;
        private int ambientTimer;
        private Cue ambientCue;
        private float ambientTrackVolume;
        private float ambientDefaultVolume;
        private bool autoPlaying;
        private AutoPlayStep autoPlayStep;
        private bool autoPlaySwitchingOff;
        private int autoPlayTimer;
        /// <summary>
        /// Length of the play phase in milliseconds (120000 ms is two minutes) before an autoplayed
        /// song starts fading out.
        /// </summary>
        private int autoPlaySongDuration = 120000;
        private Cue autoPlayCue;
        private float musicTrackVolume;
        private bool fadeIntroThunder;
        private float introThunderVolume;
        private int introThunderTimer;

        private Random randomNumber = new Random();
        public float MaxMusicVolume { get; set; }
        public float FadeAmount { get; set; }

        public AudioManager(Game game)
            : base(game)
        {
            audioEngine = new AudioEngine("Content/Audio/7strainsAudio.xgs");
            // The ambient level is read from the XACT project at startup, so TurnAmbientPlayingOn
            // restores this authored level rather than a fixed number.
            ambientDefaultVolume = audioEngine.GetGlobalVariable("AmbientTrackVolume");
            waveBank = new WaveBank(audioEngine, "Content/Audio/WaveBank.xwb");
            soundBank = new SoundBank(audioEngine, "Content/Audio/SoundBank.xsb");
        }

        public override void Initialize()
        {
            songs.Add("Beneath");
            songs.Add("Dark Lights");
            songs.Add("Depression");
            songs.Add("Empty Streets");
            songs.Add("Flashback");
            songs.Add("Night Call");
            songs.Add("No Answer");
            songs.Add("Passing Through");
            songs.Add("Rushing Thoughts 1");
            songs.Add("Rushing Thoughts 2");
            songs.Add("Something In The Air");
            songs.Add("State Of Dreams");
            songs.Add("Strange Land");
            songs.Add("Then And Now");
            songs.Add("Trapped Energy");
            songs.Add("Unknown Feeling");

            // Music fades between 0 and MaxMusicVolume in steps of FadeAmount. At 0.5 per step, a
            // full fade from 100 takes 200 steps.
            MaxMusicVolume = 100f;
            FadeAmount = .5f;
            introThunderVolume = 100;
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            audioEngine.Update();

            // The thunder plays at its full level for the first 2000 ms. After that the timer is
            // pulled back to 2000 each time it reaches 2050, so the volume drops by FadeAmount
            // roughly every 50 ms. With a starting volume of 100 that is 200 steps, or about 10
            // seconds to silence.
            if(fadeIntroThunder)
            {
                introThunderTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (introThunderTimer >= 2000)
                {
                    if (introThunderTimer >= 2050)
                    {
                        introThunderTimer = 2000;
                        introThunderVolume -= FadeAmount;
                        if (introThunderVolume <= 0f)
                            introThunderVolume = 0f;
                        audioEngine.SetGlobalVariable("IntroThunder", introThunderVolume);
                    }
                }
            }

            // While the wind is meant to be playing, a stopped cue is replaced with a fresh one
            // fetched from the sound bank, which keeps the wind looping.
            if (ambientSoundsPlaying)
            {
                if (ambientCue.IsStopped)
                {
                    ambientCue = soundBank.GetCue("AmbientWind");
                    ambientCue.Play();
                }
            }

            // The check for at least 1 ms means one fade step per Update whenever any time has
            // passed, so the fade rate follows the frame rate. For example, 100 units at 0.5 per
            // step take 200 frames, about 3.3 seconds at 60 frames per second.
            if (ambientSwitchingOff)
            {
                ambientTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (ambientTimer >= 1)
                {
                    ambientTimer = 0;
                    ambientTrackVolume -= FadeAmount;
                    // On reaching zero, the cue is stopped and both flags are cleared in the same
                    // step. This also keeps the replacement branch above from restarting the wind.
                    if (ambientTrackVolume <= 0f)
                    {
                        ambientTrackVolume = 0f;
                        ambientCue.Stop(AudioStopOptions.Immediate);
                        ambientSoundsPlaying = false;
                        ambientSwitchingOff = false;
                    }
                    audioEngine.SetGlobalVariable("AmbientTrackVolume", ambientTrackVolume);
                }
            }

            // The autoplayer cycles through five steps. SetSong starts a random cue, FadeSongIn
            // raises the volume to MaxMusicVolume, PlaySong waits autoPlaySongDuration,
            // FadeSongOut lowers the volume to zero and stops the cue, and Pause waits 30 seconds
            // before returning to SetSong.
            if (autoPlaying)
            {
                switch (autoPlayStep)
                {
                    case AutoPlayStep.PlaySong:
                        autoPlayTimer += gameTime.ElapsedGameTime.Milliseconds;
                        if (autoPlayTimer >= autoPlaySongDuration)
                        {
                            autoPlayTimer = 0;
                            autoPlayStep = AutoPlayStep.FadeSongOut;
                        }
                        break;
                    case AutoPlayStep.FadeSongOut:
                        autoPlayTimer += gameTime.ElapsedGameTime.Milliseconds;
                        if (autoPlayTimer >= 1)
                        {
                            autoPlayTimer = 0;
                            musicTrackVolume -= FadeAmount;
                            if (musicTrackVolume <= 0f)
                            {
                                musicTrackVolume = 0f;
                                autoPlayCue.Stop(AudioStopOptions.Immediate);
                                autoPlayStep = AutoPlayStep.Pause;
                                // A requested switch-off only finishes here, after the volume has
                                // reached zero; otherwise the machine carries on into Pause.
                                if (autoPlaySwitchingOff)
                                {
                                    autoPlaying = false;
                                    autoPlaySwitchingOff = false;
                                }
                            }
                            audioEngine.SetGlobalVariable("MusicTrackVolume", musicTrackVolume);
                        }
                        break;
                    case AutoPlayStep.Pause:
                        autoPlayTimer += gameTime.ElapsedGameTime.Milliseconds;
                        if (autoPlayTimer >= 30000) //30 sec break
                        {
                            autoPlayTimer = 0;
                            autoPlayStep = AutoPlayStep.SetSong;
                        }
                        break;
                    case AutoPlayStep.SetSong:
                        // Random.Next(songs.Count) returns 0 to Count-1, so with the 16 titles any
                        // index from 0 to 15 can come up, including the song that just played.
                        autoPlayCue = soundBank.GetCue(songs[randomNumber.Next(songs.Count)]);
                        autoPlayCue.Play();
                        autoPlayStep = AutoPlayStep.FadeSongIn;
                        break;
                    case AutoPlayStep.FadeSongIn:
                        autoPlayTimer += gameTime.ElapsedGameTime.Milliseconds;
                        if (autoPlayTimer >= 1)
                        {
                            autoPlayTimer = 0;
                            musicTrackVolume += FadeAmount;
                            if (musicTrackVolume >= MaxMusicVolume)
                            {
                                musicTrackVolume = MaxMusicVolume;
                                autoPlayStep = AutoPlayStep.PlaySong;
                            }
                            audioEngine.SetGlobalVariable("MusicTrackVolume", musicTrackVolume);
                        }
                        break;
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Play and PlaySound both fire a sound-bank cue by name without keeping a reference, so
        /// the sound cannot be stopped or faded later.
        /// </summary>
        public void Play(string song)
        {
            soundBank.PlayCue(song);
        }

        /// <summary>
        /// Restarts the cycle at once. The volume is zeroed before the next cue starts, so
        /// SetSong's cue begins silent and fades in over the following Updates. Any cue still
        /// playing is cut off without a fade.
        /// </summary>
        public void TurnAutoPlayingOn()
        {
            musicTrackVolume = 0f;
            audioEngine.SetGlobalVariable("MusicTrackVolume", musicTrackVolume);
            autoPlayStep = AutoPlayStep.SetSong;
            if (autoPlayCue != null)
                autoPlayCue.Stop(AudioStopOptions.Immediate);
            autoPlayTimer = 0;
            autoPlaySwitchingOff = false;
            autoPlaying = true;
        }

        /// <summary>
        /// Only starts a fade-out. autoPlaying stays true until FadeSongOut brings the volume to
        /// zero, and calling this when autoplay is off does nothing.
        /// </summary>
        public void TurnAutoPlayingOff()
        {
            if (autoPlaying)
            {
                autoPlayStep = AutoPlayStep.FadeSongOut;
                autoPlaySwitchingOff = true;
            }
        }

        /// <summary>
        /// The immediate branch zeroes the volume field and stops the current cue. It relies on
        /// autoPlayCue having been created by an earlier SetSong step.
        /// </summary>
        public void TurnAutoPlayingOff(bool shouldFadeOut)
        {
            if (shouldFadeOut)
                TurnAutoPlayingOff();
            else
            {
                musicTrackVolume = 0f;
                autoPlayCue.Stop(AudioStopOptions.Immediate);
                autoPlaying = false;
            }
        }

        /// <summary>
        /// Does nothing if the wind is already marked as playing. A repeated call therefore neither
        /// starts a second wind cue nor cancels a fade-out that is in progress.
        /// </summary>
        public void TurnAmbientPlayingOn()
        {
            if (!ambientSoundsPlaying)
            {
                ambientTrackVolume = ambientDefaultVolume;
                audioEngine.SetGlobalVariable("AmbientTrackVolume", ambientTrackVolume);
                ambientCue = soundBank.GetCue("AmbientWind");
                ambientCue.Play();
                ambientSoundsPlaying = true;
            }
        }

        /// <summary>
        /// Only marks the fade. Update then lowers the volume step by step and stops the cue when
        /// it reaches zero.
        /// </summary>
        public void TurnAmbientPlayingOff()
        {
            if (ambientSoundsPlaying)
            {
                ambientSwitchingOff = true;
            }
        }

        /// <summary>
        /// The immediate branch stops the wind without touching the volume variable. The next
        /// TurnAmbientPlayingOn resets that variable to the default level.
        /// </summary>
        public void TurnAmbientPlayingOff(bool shouldFadeOut)
        {
            if (shouldFadeOut)
                TurnAmbientPlayingOff();
            else
            {
                ambientCue.Stop(AudioStopOptions.Immediate);
                ambientSoundsPlaying = false;
            }
        }

        public void PlaySound(string sound)
        {
            soundBank.PlayCue(sound);
        }

        /// <summary>
        /// Starts the thunder cue and arms the fade in Update. The fade counts on from
        /// introThunderTimer's current value, which starts at zero.
        /// </summary>
        public void PlayIntroSound()
        {
            soundBank.PlayCue("IntroThunder");
            fadeIntroThunder = true;
        }
    }
}
