/*
 * A cutscene step that plays a copy of the FadeDeath transition and moves the active camera on its
 * black key frame. It finishes when the transition's loop ends.
 */
using System;
using IceCream;
using Microsoft.Xna.Framework;
using IceCream.SceneItems;

namespace Zenvozo.Gameplay.Cutscenes
{
    class CameraAction : Action
    {
        private Vector2 _newCamPos;
        private CompositeEntity _transition;
        private bool _done;
        private IceScene _scene;

        public CameraAction(Vector2 newCamPos, IceScene scene)
        {
            _scene = scene;
            _newCamPos = newCamPos;
            _done = false;
        }

        public void OnKeyFrameReachedCameraTransition(object sender, EventArgs events)
        {
            var keyframe = sender as CompositeKeyFrame;

            // The first active camera jumps on the frame named black, so the cut happens while the
            // screen is dark.
            if (keyframe.Name == "black")
            {
                SceneManager.ActiveScene.ActiveCameras[0].Position = _newCamPos;
            }
        }

        public void OnAnimationEnd(object sender, EventArgs events)
        {
            _done = true;
        }


        public override bool Update()
        {
            // The transition is created and registered on the first Update only; later calls just
            // report whether its loop has ended.
            if (_transition == null)
            {
                _transition = _scene.CreateCopy<CompositeEntity>("FadeDeath");
                _transition.EndOfAnimLoopReached += new EventHandler(OnAnimationEnd);
                _transition.KeyFrameReached += new EventHandler(OnKeyFrameReachedCameraTransition);
                _scene.RegisterSceneItem(_transition);
            }

            return _done;
        }
    }
}
