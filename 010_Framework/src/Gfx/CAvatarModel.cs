/*
 * Wraps an avatar in a scene node: an AvatarRenderer draws it, and a CAvatarAnimation supplies the
 * bones and facial expression for each draw. Render copies the camera's view and projection and
 * the node's world matrix into the renderer before drawing. Frustum culling uses a sphere sized
 * from the avatar height that follows the node's world position. The remaining public methods pass
 * lighting to the renderer and animation control to the animation object.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Framework.Gfx
{
    public class CAvatarModel : CSceneNode
    {
        // Member variables
        private AvatarRenderer mRenderer;
        private BoundingSphere mSphere;
        private CAvatarAnimation mAnim;

        // Constructor
        internal CAvatarModel(AvatarDescription avatarDesc)
        {
            mRenderer = new AvatarRenderer(avatarDesc, true);
            // The radius is the avatar height and the center starts at the origin;
            // GetBoundingSphere moves the center to the node position before each frustum test.
            mSphere = new BoundingSphere(Vector3.Zero, avatarDesc.Height);
            mAnim = new CAvatarAnimation();
        }

        // Overridden virtual functions
        public override bool IsRenderable()
        {
            return true;
        }

        public override bool IsTransparent()
        {
            return true;
        }

        internal override void Render(CCamera cam)
        {
            // No rendering if there is no camera since the renderer needs view and projection matrix
            if (cam != null)
            {
                mRenderer.View = cam.GetViewMatrix();
                mRenderer.Projection = cam.GetProjectionMatrix();
                // This includes the parent chain's transforms, because InheritTransforms returns
                // true for avatars.
                mRenderer.World = this.GetWorldMatrix().ToXnaMatrix();
                mRenderer.Draw(mAnim.GetBones(), mAnim.GetExpression());
            }
        }

        protected override bool InheritTransforms()
        {
            // Returning true makes GetWorldMatrix multiply in the parent's world matrix and makes
            // GetPosition return the resulting world position.
            return true;
        }

        internal override bool InCameraFrustum(CCamera cam)
        {
            // If there is no camera, the model will be rendered anyway
            // This is useful if the scene isn't supposed to have a camera (e.g. in GUIs)
            return (cam != null) ? cam.BoundingSphereInFrustum(this.GetBoundingSphere()) : true;
        }

        // Private functions
        private BoundingSphere GetBoundingSphere()
        {
            // The field is a struct, so the caller gets a copy with the updated center; the radius
            // stays the value set in the constructor.
            mSphere.Center = this.GetPosition().ToXnaVector3();
            return mSphere;
        }

        // Public functions
        public void SetAmbientColor(TColor color)
        {
            // ToVector3 keeps only red, green and blue, so the color's alpha has no effect here.
            mRenderer.AmbientLightColor = color.ToXnaColor().ToVector3();
        }

        public void SetLight(TVector3 dir, TColor color)
        {
            mRenderer.LightDirection = dir.ToXnaVector3();
            mRenderer.LightColor = color.ToXnaColor().ToVector3();
        }

        public void UpdateAnimation(TTime delta, bool loop)
        {
            mAnim.Update(delta, loop);
        }

        public void SetAnimationTime(TTime time)
        {
            mAnim.SetTime(time);
        }

        public void PlayDefaultAnimation(AvatarAnimationPreset anim)
        {
            mAnim.PlayDefault(anim);
        }

        public void PlayCustomAnimation(String name)
        {
            mAnim.PlayCustom(name);
        }

        public void RemoveCustomAnimation()
        {
            mAnim.RemoveCustom();
        }

        public void CacheAnimationFrames(TTime startTime, TTime endTime, TTime interval)
        {
            mAnim.CacheKeyFrames(startTime, endTime, interval);
        }

        public void ClearAnimationCache()
        {
            mAnim.ClearCache();
        }
    }
}
