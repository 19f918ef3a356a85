// Stand-in for XNA 4.0's Xbox avatars (AvatarRenderer, AvatarDescription, AvatarAnimation),
// which MonoGame does not have. Avatars are drawn by the Xbox itself: the renderer here draws
// nothing, and a preset animation holds its bones at rest while its clock runs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarAnimationPreset
    {
        None,
    }

    public class AvatarDescription
    {
        /// <summary>The avatar's height in metres.</summary>
        public float Height
        {
            get { return 1.8f; }
        }
    }

    public struct AvatarExpression
    {
    }

    public class AvatarAnimation
    {
        /// <summary>The number of bones of an Xbox avatar's skeleton.</summary>
        const int BoneCount = 71;

        readonly ReadOnlyCollection<Matrix> m_bones;

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            Matrix[] bones = new Matrix[BoneCount];
            for (int i = 0; i < BoneCount; i++)
                bones[i] = Matrix.Identity;
            m_bones = new ReadOnlyCollection<Matrix>(bones);
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return m_bones; }
        }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        public TimeSpan CurrentPosition { get; set; }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition += elapsedAnimationTime;
        }
    }

    public class AvatarRenderer
    {
        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 LightDirection { get; set; }
        public Vector3 LightColor { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }
}
