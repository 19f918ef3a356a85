/*
 * A cutscene step that waits a pre-delay, plays one animation on an actor, and waits for that
 * animation's loop to end. It then waits a post-delay and switches the actor to a follow-up
 * animation. Update is polled each frame and returns true once the step is done.
 */
using System;
using IceCream;
using Microsoft.Xna.Framework;
using IceCream.SceneItems;

namespace Zenvozo.Gameplay.Cutscenes
{
    public class ActorAction : Action
    {
        public int[] ActorIDs;

        //Internals
        private CompositeEntity _actor;

        private IceCounter _preCounter;
        private IceCounter _postCounter;

        private bool _play;
        private bool _playEnded;

        private string _animation;
        private string _postAnimation;


        /// <summary>
        /// Shorthand whose follow-up animation is Idle.
        /// </summary>
        public ActorAction(CompositeEntity actor, string animation, int preDelay, int postDelay) 
            : this(actor, animation, preDelay, postDelay, "Idle")
        {
            //Empty
        }

        public ActorAction(CompositeEntity actor, string animation, int preDelay, int postDelay, string postAnimation)
        {
            //Actor to animated
            _actor = actor;
            // Subscribed at construction, so the handler hears animation ends from the start;
            // OnAnimatedEnded ignores them until playback has begun.
            _actor.EndOfAnimLoopReached += new EventHandler(OnAnimatedEnded);

            //Set counters
            _postCounter = new IceCounter(postDelay);
            _preCounter = new IceCounter(preDelay);

            //States
            _play = false;
            _playEnded = false;

            //Action animations names
            _animation = animation;
            _postAnimation = postAnimation;
        }

        private void OnAnimatedEnded(object sender, EventArgs eventArg)
        {
            // Only the end of this action's own animation counts; another animation ending, or any
            // end before playback, leaves the step running.
            if (_play)
            {
                CompositeAnimation a = sender as CompositeAnimation;

                if (a.Name == _animation)
                    _playEnded = true;
            }
        }

        public override bool Update()
        {
            // After the end, the post counter runs. When it reports done, the follow-up animation
            // plays if one was given and true is returned; a null or empty follow-up still ends
            // the step.
            if (_playEnded)
            {
                if (_postCounter.Decrement())
                {
                    if (!string.IsNullOrEmpty(_postAnimation))
                        _actor.PlayAnimation(_postAnimation);

                    return true;
                }
                return false;
            }

            // Before playback only the pre counter runs. Once it reports done, the animation
            // starts and _play stops any further countdown.
            if (!_play && _preCounter.Decrement())
            {
                _actor.PlayAnimation(_animation);
                _play = true;
            }

            return false;
        }
    }
}
