/*
 * A cutscene step that waits a pre-delay and plays a post-process animation. Once that animation's
 * loop ends, it waits a post-delay before reporting completion from Update.
 */
using System;
using IceCream;
using Microsoft.Xna.Framework;
using IceCream.SceneItems;

namespace Zenvozo.Gameplay.Cutscenes
{
    public class PPAction : Action
    {
        public int[] ActorIDs;

        //Internals
        private PostProcessAnimation _anim;

        private IceCounter _preCounter;
        private IceCounter _postCounter;

        private bool _play;
        private bool _playEnded;

        public PPAction(PostProcessAnimation anim, int preDelay, int postDelay)
        {
            //Actor to animated
            _anim = anim;
            _anim.EndOfAnimLoopReached += new EventHandler(OnAnimatedEnded);

            //Set counters
            _postCounter = new IceCounter(postDelay);
            _preCounter = new IceCounter(preDelay);

            //States
            _play = false;
            _playEnded = false;
        }

        /// <summary>
        /// Any end of loop from the animation sets the flag; neither a name nor the playback state
        /// is checked.
        /// </summary>
        private void OnAnimatedEnded(object sender, EventArgs eventArg)
        {
            _playEnded = true;
        }

        public override bool Update()
        {
            if (_playEnded)
            {
                // Completion is whatever the post counter reports, so Update returns true on the
                // frame the counter finishes.
                return _postCounter.Decrement();
            }

            if (!_play && _preCounter.Decrement())
            {
                _anim.Play();
                _play = true;
            }

            return false;
        }
    }
}
