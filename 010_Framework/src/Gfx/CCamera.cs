/*
 * A scene-graph camera that turns its position, rotation, target and lens settings into view and
 * projection matrices plus a culling frustum. Setters only store values, so UpdateMatrices has to
 * run before new settings take effect. UpdateMatrices builds the matrices for the current mode,
 * inverts the view for direction and movement queries, and refreshes the frustum. A SHADOW camera
 * instead fits an orthographic light view around the frustum of a reference camera, so that
 * reference has to be updated first each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
    public class CCamera : CSceneNode
    {
        public enum EMode
        {
            FREE,
            LOOKAT,
            SHADOW
        }

        int             mId;
        EMode           mMode;
        Matrix          mMatView;
        Matrix          mMatInvView;
        Matrix          mMatProjection;
        float           mAspect;
        float           mNear;
        float           mFar;
        float           mFOV;
        TVector3        mTarget;
        /// <summary>
        /// Created by the constructor's UpdateMatrices call and afterwards reused by assigning its
        /// Matrix, so culling always tests against the last update.
        /// </summary>
        BoundingFrustum mFrustum;
        CCamera         mShadowReference;
        TVector3        mShadowDirection;
        /// <summary>
        /// Cached world-space corners of the reference camera's frustum, allocated on the first
        /// shadow build and refilled in place afterwards.
        /// </summary>
        Vector3[]       mFrustumCorners;
        Rectangle       mViewport;

        internal CCamera(int id, EMode mode, float aspectRatio, float near, float far, float fov)
        {
            mId                 = id;
            mMode               = mode;
            mAspect             = aspectRatio;
            mNear               = near;
            mFar                = far;
            mTarget             = new TVector3(0.0f, 0.0f, 1.0f);
            mFrustum            = null;
            mShadowReference    = null;
            mShadowDirection    = new TVector3(0.0f, -1.0f, 1.0f).GetNormalized();
            mFrustumCorners     = null;
            mViewport           = new Rectangle();

            SetFOV(fov);
            UpdateMatrices();
        }

        public int GetId()
        {
            return mId;
        }

        public EMode GetMode()
        {
            return mMode;
        }

        public void SetViewport(Rectangle rect)
        {
            mViewport = rect;
        }

        public Rectangle GetViewport()
        {
            return mViewport;
        }

        public void SetViewport(int x, int y, int w, int h)
        {
            mViewport = new Rectangle(x, y, w, h);
        }

        /// <summary>
        /// The aspect ratio is only stored here; the projection changes at the next UpdateMatrices.
        /// </summary>
        public void SetAspectRatio(float aspect)
        {
            mAspect = aspect;
        }


        public void ScaleAspectRatio(float factor)
        {
            mAspect *= factor;
        }

        public void SetFOV(float fov)
        {
            // FOV is held in degrees and clamped to 1..179 because a perspective projection needs
            // an angle strictly between 0 and 180; a request of 200 becomes 179.
            mFOV = CMathUtils.Clamp(fov, 1.0f, 179.0f);
        }
        
        public float GetFOV()
        {
            return mFOV;
        }

        public void IncFOV(float inc)
        {
            SetFOV(GetFOV() + inc);
        }

        public void ScaleFOV(float factor)
        {
            SetFOV(GetFOV() * factor);
        }

        public float GetNear()
        {
            return mNear;
        }

        public float GetFar()
        {
            return mFar;
        }

        public void SetTarget(TVector3 target)
        {
            mTarget = target;
        }

        public TVector3 GetTarget()
        {
            return mTarget;
        }

        public void SetShadowReference(CCamera cam)
        {
            mShadowReference = cam;
        }

        public void SetShadowDirection(TVector3 dir)
        {
            mShadowDirection = dir.GetNormalized();
        }

        internal void UpdateMatrices()
        {
            Vector3 camUnitPos  = GetPosition().ToXnaVector3();     // unit space camera position
            Vector3 camUnitDir;                                     // unit space camera direction
            
            switch (mMode)
            {
                case EMode.FREE:
                    // The look-at point is one unit along the rotation matrix's Backward axis from
                    // the position, so zero yaw, pitch and roll look toward +Z, XNA's Backward
                    // being (0,0,1).
                    camUnitDir = camUnitPos + GetYawPitchRollMatrix().Backward;
                    mMatView = Matrix.CreateLookAt(camUnitPos, camUnitDir, Vector3.Up);
                    Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(mFOV), mAspect, mNear, mFar, out mMatProjection);
                    break;

                case EMode.LOOKAT:
                    mMatView = Matrix.CreateLookAt(camUnitPos, mTarget.ToXnaVector3(), Vector3.Up);
                    Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(mFOV), mAspect, mNear, mFar, out mMatProjection);
                    break;

                case EMode.SHADOW:
                    // Without a reference camera the view and projection matrices keep their
                    // previous values.
                    if (mShadowReference != null)
                    {
                        BuildShadowMatrices();
                    }
                    break;
            }

            // The inverse view is the camera's world transform; its Forward and Right rows feed
            // GetDirection, GetRight, MoveForward and Strafe.
            Matrix.Invert(ref mMatView, out mMatInvView);

            if (mFrustum == null)
            {
                mFrustum = new BoundingFrustum(mMatView * mMatProjection);
            }
            else
            {
                mFrustum.Matrix = mMatView * mMatProjection;
            }
        }

        private void BuildShadowMatrices()
        {
            // Uses the reference camera's frustum as it stood after that camera's last
            // UpdateMatrices.
            BoundingFrustum shadowCamFrustum = mShadowReference.mFrustum;
            
            if (shadowCamFrustum != null)
            {
                if (mFrustumCorners == null)
                {
                    mFrustumCorners = shadowCamFrustum.GetCorners();
                }
                else
                {
                    shadowCamFrustum.GetCorners(mFrustumCorners);
                }

                // build a view matrix for rendering shadow map, using scene camera frustum
                Vector3 nearPos = (mFrustumCorners[0] + mFrustumCorners[1] + mFrustumCorners[2] + mFrustumCorners[3]) * 0.25f;
                // GetCorners lists the four near-plane corners first and the four far-plane
                // corners after them, so these two points are the centres of the near and far
                // faces.
                Vector3 farPos  = (mFrustumCorners[4] + mFrustumCorners[5] + mFrustumCorners[6] + mFrustumCorners[7]) * 0.25f;
                // The factor places the light's focus point 0.15 of the way from the near centre
                // to the far centre, and also shrinks the orthographic width and height to 30% of
                // the fitted box.
                float factor    = 0.3f;

                Vector3 pos = Vector3.Lerp(nearPos, farPos, factor * 0.5f);
                // The light is backed off along its direction by the sum of the absolute D terms
                // of the reference frustum's near and far planes.
                float dist = CMathUtils.Abs(shadowCamFrustum.Near.D) + CMathUtils.Abs(shadowCamFrustum.Far.D);

                Vector3 lightDir = mShadowDirection.ToXnaVector3();
                // A straight-down or straight-up light is parallel to Vector3.Up, which would make
                // CreateLookAt degenerate, so Forward is used as the up vector then; the default
                // direction (0,-1,1) has nonzero Z and uses Up.
                Vector3 lightUp  = (lightDir.X == 0.0f && lightDir.Z == 0.0f) ? Vector3.Forward : Vector3.Up;
                mMatView = Matrix.CreateLookAt(pos - lightDir * dist, pos, lightUp);

                // calculate an orthographic projection by sizing a bounding box 
                // to the frustum coordinates in light space
                Vector3[] frustumCorners = new Vector3[mFrustumCorners.Length];
                // The corners are transformed into a separate array so the cached world-space
                // corners stay unchanged for the next call.
                Vector3.Transform(mFrustumCorners, ref mMatView, frustumCorners);
                BoundingBox lightFrustumCoords = BoundingBox.CreateFromPoints(frustumCorners);
                
                // View space looks down -Z, so the nearest corner has the largest Z; negating
                // Max.Z and Min.Z gives the positive near and far distances the orthographic
                // projection takes.
                Matrix.CreateOrthographic((lightFrustumCoords.Max.X - lightFrustumCoords.Min.X) * factor,
                                          (lightFrustumCoords.Max.Y - lightFrustumCoords.Min.Y) * factor,
                                          -lightFrustumCoords.Max.Z,
                                          -lightFrustumCoords.Min.Z,
                                          out mMatProjection);
            }
        }
        
        private Matrix GetYawPitchRollMatrix()
        {
            // Rotation angles are converted to radians because CreateFromYawPitchRoll expects
            // radians.
            float yaw   = GetRotation().mYaw.ToRadians(false);
            float pitch = GetRotation().mPitch.ToRadians(false);
            float roll  = GetRotation().mRoll.ToRadians(false);
            
            return Matrix.CreateFromYawPitchRoll(yaw, pitch, roll);
        }
        
        internal Matrix GetViewMatrix()
        {
            return mMatView;
        }

        internal Matrix GetProjectionMatrix()
        {
            return mMatProjection;
        }

        public bool BoundingBoxInFrustum(BoundingBox box)
        {
            return mFrustum.Intersects(box);
        }

        public bool BoundingSphereInFrustum(BoundingSphere sphere)
        {
            return mFrustum.Intersects(sphere);
        }

        public TVector3 GetDirection()
        {
            return new TVector3(mMatInvView.Forward);
        }

        public TVector3 GetRight()
        {
            return new TVector3(mMatInvView.Right);
        }

        public void MoveForward(float distance)
        {
            IncPosition(new TVector3(mMatInvView.Forward * distance));
        }

        public void Strafe(float distance)
        {
            IncPosition(new TVector3(mMatInvView.Right * distance));
        }

        public void MoveUp(float distance)
        {
            // Moves along world Y rather than the camera's own up axis, unlike MoveForward and
            // Strafe.
            IncPosition(0.0f, distance, 0.0f);
        }
      
        public TVector2 Project3dTo2d(TVector3 point)
        {
            // Projects through the graphics device's current viewport and an identity world
            // matrix, not through the rectangle stored by SetViewport.
            Vector3 point2d = CEngine.GetDevice().Viewport.Project(point.ToXnaVector3(), 
                                                                     mMatProjection,
                                                                     mMatView,
                                                                     Matrix.Identity);
            return new TVector2(point2d);
        }
    }
}
