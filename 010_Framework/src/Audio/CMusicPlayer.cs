using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Framework.Audio
{
    // MusicPlayer component allows streaming of songs including fading in and out.
    // There can only be a single instance of this component at a time, which can be retrieved by static method Global().
    // To use it, 
    // 1) create the instance by calling constructor which registers the instance on the provided game instance,
    // 2) load library of songs using calls to LoadSong(int id, string fileName)
    // 3) to play music, call Play(int id, bool loop) where id is the id of the song that has been loaded
    //    in step 2) and loop says whether to play in repeat mode or to play just once and stop.
    //    If a song is already playing, the requested song is queued and played once playback stops.
    // 4) to fade the music in or out, use FadeIn() and FadeOut(). Fading out pauses the playback when
    //    the volume reaches zero.

    public class CMusicPlayer : GameComponent
    {
        // Types

        private static CMusicPlayer mInstance;

        public CMusicPlayer(Game game, ContentManager content)
            : base(game)
        {
            mInstance = this;
            mContent = content;
            mSongs = new CDictionary<int, Song>();
            mFadeSpeed = 0.0f;
            mVolume = 1.0f;
            mAllowResume = true;
            mQueue = new CArray<TQueueItem>();
        }

        public static CMusicPlayer Global()
        {
            return mInstance;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // music player plays songs but only when the game has control over the audio playback

            if (MediaPlayer.GameHasControl == true)
            {
                TTime elapsed = new TTime(gameTime.ElapsedGameTime);

                UpdateFade(elapsed);
                UpdateQueue();
            }
        }

        public void LoadSong(int id, string fileName)
        {
            mSongs.Add(id, mContent.Load<Song>(fileName));
        }

        public void Play(int id, bool loop)
        {
            // try play immediately

            if (MediaPlayer.GameHasControl == true && MediaPlayer.State != MediaState.Playing)
            {
                Song song = null;
                // An unknown id when played immediately is silently ignored, but it is still
                // queued when it cannot play yet.
                if (mSongs.Get(id, out song))
                {
                    MediaPlayer.IsRepeating = loop;
                    MediaPlayer.Volume = mVolume;
                    MediaPlayer.Play(song);
                }
            }

            // if song couldn't be played, place it in a queue of songs to be tried playing later

            else
            {
                // The queue is first-in, first-out and can hold duplicates; Stop empties it.
                mQueue.Add(new TQueueItem(id, loop));
            }
        }

        public void Pause()
        {
            if (MediaPlayer.GameHasControl == true)
            {
                MediaPlayer.Pause();
            }
        }

        public void Resume()
        {
            if (MediaPlayer.GameHasControl == true)
            {
                if (mAllowResume == true)
                {
                    MediaPlayer.Resume();
                }
            }
        }

        public void AllowResume(bool allow)
        {
            mAllowResume = allow;
        }

        public void Stop()
        {
            if (MediaPlayer.GameHasControl == true)
            {
                MediaPlayer.Stop();
                mFadeSpeed = 0.0f;
                MediaPlayer.Volume = mVolume;
                mQueue.Clear();
            }
        }

        public void FadeIn(TTime duration)
        {
            // The fade rate runs from the current volume towards the set volume, e.g. volume 1
            // over 2 s gives 0.5 per second; a zero duration divides by zero.
            mFadeSpeed = mVolume / duration.ToFloatSeconds();
        }

        public void FadeOut(TTime duration)
        {
            float volume = MediaPlayer.Volume;
            // The fade-out rate is based on the player volume at the moment of the call, so the
            // fade ends on time from whatever level it starts at.
            mFadeSpeed = -volume / duration.ToFloatSeconds();
        }

        public void SetVolume(float vol)
        {
            if (MediaPlayer.GameHasControl == true)
            {
                // Outside Xbox the volume stays just above zero.
                float minvol = CPlatform.IsXbox() ? 0.0f : 0.0001f;
                mVolume = CMathUtils.Clamp(vol, minvol, 1.0f);
                MediaPlayer.Volume = mVolume;
            }
        }

        public float GetVolume()
        {
            return mVolume;
        }

        /////////////////////////////////////////////////////////////////
        // private

        private struct TQueueItem
        {
            public int mSongId;
            public bool mLoop;

            public TQueueItem(int songId, bool loop)
            {
                mSongId = songId;
                mLoop = loop;
            }
        }

        ///////////////
        // variables

        private ContentManager mContent;
        private CDictionary<int, Song> mSongs;

        private float mFadeSpeed; // positive == fade in, negative == fade out
        private float mVolume;
        private bool mAllowResume;
        private CArray<TQueueItem> mQueue;

        /////////////////////////////////////////////////////////////////
        // private

        private void UpdateFade(TTime elapsed)
        {
            if (mFadeSpeed > 0.0f)
            {
                // fading in
                MediaPlayer.Volume += mFadeSpeed * elapsed.ToFloatSeconds();
                if (MediaPlayer.Volume >= mVolume)
                {
                    // done fading in
                    mFadeSpeed = 0.0f;
                    MediaPlayer.Volume = mVolume;
                }
            }
            else if (mFadeSpeed < 0.0f)
            {
                // fading out
                MediaPlayer.Volume += mFadeSpeed * elapsed.ToFloatSeconds();
                // Reaching zero pauses the song rather than stopping it, so Resume continues from
                // the same place.
                if (MediaPlayer.Volume <= 0.0f)
                {
                    mFadeSpeed = 0.0f;
                    MediaPlayer.Volume = 0.0f;
                    Pause();
                }
            }
        }

        private void UpdateQueue()
        {
            if (mQueue.Size() > 0 && MediaPlayer.State != MediaState.Playing)
            {
                TQueueItem queueItem = mQueue.Get(0);
                // Only one queued item is taken per update, so the list drains over several
                // frames.
                mQueue.RemoveAt(0);
                // Any fade still running is cancelled before the next queued song starts, which
                // begins at the set volume.
                mFadeSpeed = 0.0f;
                Play(queueItem.mSongId, queueItem.mLoop);
            }
        }

    }//class CMusicPlayer

}//namespace Framework.Audio
