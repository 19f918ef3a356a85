/*
 * Runs an orbit camera that circles a target point and produces view and projection matrices each
 * frame. Callers set yaw and pitch in degrees through RotateY and Pitch, a zoom factor through
 * Zoom, and a destination in futureTarget, then call Update once per frame. Update folds the
 * stored rotation into the orientation quaternion, moves target and offset part of the way toward
 * their goals, and rebuilds both matrices. The rotation values are not cleared after Update, so a
 * nonzero value keeps turning the camera every frame until it is set back to zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rebound
{
    public class Camera3d
    {
        public const float DOLLYING_SPEED = 0.1f;
        public const float ROTATION_SPEED = 0.5f;
        public const float MOUSEWHEEL_SPEED = 2.0f;
        public const float TRACKING_SPEED = 0.02f;

        public float fovy;
        public float znear, zfar;
        public float offset;
        public float maxZoom;
        public float minZoom;

        public // transformation params
        Vector2 rotation;
        public Vector2 translate;

        public Vector3 position;
        public Vector3 target;
        public Vector3 futureTarget;

        public Vector3 viewDir;

        public Quaternion orientation;
        public Quaternion oldOrientation;

        public Matrix viewMatrix;
        public Matrix projectionMatrix;

        public float orthoScale;
        public bool orthographic;

        public float targetoffset;
        public Camera3d(){
            target = Vector3.Zero;

            // With minZoom 8, the other values follow: maxZoom 160, offset 8, znear 2 and zfar
            // 1280.
            minZoom = 8;
            maxZoom = minZoom * 20;
            offset = minZoom;

            znear = minZoom / 4;
            targetoffset = minZoom;
            zfar = maxZoom * 8;

            fovy = (float)Math.PI / 4;

            orientation = Quaternion.CreateFromYawPitchRoll(0, MathHelper.ToRadians(8), 0);
            
            oldOrientation = orientation;
            orthoScale = 85.75f;
        }

        public void RotateY(float dx){
            rotation.Y = dx;
        }

        public void Pitch(float dx){
            rotation.X = dx;
        }

        

        public void Zoom(float zoom){

            // Sets only the goal distance, which Update then eases toward, and nothing here clamps
            // it to minZoom or maxZoom; for example, zoom 2 gives targetoffset 16.
            targetoffset = minZoom * zoom;

        }



        public void Update(){

            Quaternion qrot = Quaternion.Identity;

            // Angles are stored in degrees, and the two axes are combined with the quaternion
            // operands in opposite order.
            float rotationY = MathHelper.ToRadians(rotation.Y);
            float rotationX = MathHelper.ToRadians(rotation.X);

            if (rotationY != 0){
                qrot = Quaternion.CreateFromAxisAngle(Vector3.UnitY, rotationY);
                Quaternion.Concatenate(ref qrot, ref orientation, out orientation);
            }
            if (rotationX != 0){
                qrot = Quaternion.CreateFromAxisAngle(Vector3.UnitX, rotationX);
                Quaternion.Concatenate(ref orientation, ref qrot, out orientation);
            }



            Matrix.CreateFromQuaternion(ref orientation, out viewMatrix);

            // Extract the right, up and forward vectors from the view matrix
            Vector3 right = new Vector3(viewMatrix.M11, viewMatrix.M21, viewMatrix.M31);
            Vector3 up = new Vector3(viewMatrix.M12, viewMatrix.M22, viewMatrix.M32);
            Vector3 forward = new Vector3(viewMatrix.M13, viewMatrix.M23, viewMatrix.M33);

            float smooth = 32;
			// dt is fixed, so smooth is always 32 / 0.6 ≈ 53.3, and each call closes about 1/53 of
			// the remaining gap whatever the real frame time is.
			float dt = 0.01f;
			if (dt > 0)
				smooth = 32 / (dt * 60);
            if ((target - futureTarget).Length() > DOLLYING_SPEED){
                target.X = (futureTarget.X + target.X * (smooth - 1))/ smooth;
                target.Y = (futureTarget.Y + target.Y * (smooth - 1))/ smooth;
                target.Z = (futureTarget.Z + target.Z * (smooth - 1))/ smooth;
            }
            if (Math.Abs(offset - targetoffset) > 0.05f){
                // From offset 8 toward 16, one call gives (16 + 8 × 52.33) / 53.33 ≈ 8.15.
                offset = (targetoffset  + offset * (smooth - 1))/ smooth;
            }

            position = target + forward * offset ;

            // Translation rows of a rigid view matrix are the negated dot products of position
            // with each axis, which inverts the camera's placement.
            viewMatrix.M41 = -Vector3.Dot(right, position);
            viewMatrix.M42 = -Vector3.Dot(up, position);
            viewMatrix.M43 = -Vector3.Dot(forward, position);

            Vector3.Negate(ref forward, out viewDir);

            if (orthographic){
				// At scale 85.75 the view volume is about 14.93 by 8.40 units, a 16:9 box, and a
				// larger orthoScale shows less of the scene.
				projectionMatrix = Matrix.CreateOrthographic(1280f / orthoScale, 720f / orthoScale, znear, zfar);
            }
            else{
                projectionMatrix = Matrix.CreatePerspectiveFieldOfView(fovy, 16f / 9f, znear, zfar);
            }

        }

        public void SwapProjection(){
            orthographic = !orthographic;
        }

    }
}
