/*
 * Builds a scene hierarchy as a first-child/next-sibling tree and keeps each node's local position
 * and rotation, render order, view-distance range and cached squared distance to the camera.
 * Attach and Detach splice a node into or out of its parent's child chain, and new children go at
 * the end. GetWorldMatrix rebuilds the matrix on every call and, for inheriting nodes, combines it
 * recursively with the parent's. CalcSqDistToCam must run before WithinViewDistance, which reads
 * the cached value.
 */
using System.Linq;

namespace Framework.Gfx
{
    public class CSceneNode
    {
        // Members variables
        private CSceneNode mParent;               // Parent
        /// <summary>
        /// Next child of the same parent; a parent reaches all its children by starting at mChild
        /// and following these links.
        /// </summary>
        private CSceneNode mSibling;              // Sibling
        private CSceneNode mChild;                // Child
        private TVector3 mPosition;               // Position
        private TAngle3 mRotation;                // Rotation angle
        /// <summary>
        /// Reused and overwritten on every GetWorldMatrix call.
        /// </summary>
        private CMatrix mWorldMatrix;             // World matrix to transform to world space        
        private int mRenderOrder;                 // Render order
        private float mMinDistance;               // Mininum view distance
        private float mMaxDistance;               // Maximum view distance
        /// <summary>
        /// Only CalcSqDistToCam refreshes this value; it stays 0 until then.
        /// </summary>
        private float mSqDistToCam;               // Squared distance to the camera (for benefit of the calling code)

        // Constructor
        internal CSceneNode()
        {
            mParent = null;
            mSibling = null;
            mChild = null;
            mPosition = new TVector3();
            mRotation = new TAngle3();
            mWorldMatrix = new CMatrix();
            mRenderOrder = 0;
            mMinDistance = 0.0f;
            // WithinViewDistance compares this squared, so the default limit is a squared distance
            // of 1e10.
            mMaxDistance = 100000.0f;
            mSqDistToCam = 0.0f;
        }

        // Public functions
        public CSceneNode GetParent()
        {
            return mParent;
        }

        public CSceneNode GetChild()
        {
            return mChild;
        }

        public CSceneNode GetSibling()
        {
            return mSibling;
        }

        public CSceneNode GetRoot()
        {
            return (mParent != null) ? mParent.GetRoot() : this;
        }

        public void Attach(CSceneNode parent)
        {
            if (parent != null)
            {
                // Detaching first keeps the node out of two chains; re-attaching to the same
                // parent therefore moves the node to the end of that parent's children.
                Detach();

                // Set new parent
                parent.AddChild(this);
                mParent = parent;
            }
        }

        private void AddChild(CSceneNode child)
        {
            if (child != null)
            {
                // Setup parenting
                if (mChild == null)
                    mChild = child;
                else
                    mChild.AddSibling(child);
            }
        }

        private void AddSibling(CSceneNode sibling)
        {
            if (sibling != null)
            {
                // Walks the chain recursively to its last node, so with children A and B,
                // attaching C gives the order A, B, C.
                if (mSibling == null)
                    mSibling = sibling;
                else
                    mSibling.AddSibling(sibling);
            }
        }

        public void Detach()
        {
            if (mParent != null)
            {
                // Detach from old parent
                mParent.RemoveChild(this);
                mParent = null;
                // Cleared only after RemoveChild has read this sibling to relink the chain, so the
                // remaining children stay connected.
                mSibling = null;
            }
        }

        private void RemoveChild(CSceneNode child)
        {
            if (child != null && mChild != null)
            {
                // Removing the first child moves the parent's head pointer to that child's
                // sibling; otherwise the sibling chain is searched.
                if (mChild == child)
                    mChild = child.GetSibling();
                else
                    mChild.RemoveSibling(child);
            }
        }

        private void RemoveSibling(CSceneNode sibling)
        {
            if (sibling != null && mSibling != null)
            {
                // Splices the node out by linking its predecessor directly to its successor.
                if (mSibling == sibling)
                    mSibling = sibling.GetSibling();
                else
                    mSibling.RemoveSibling(sibling);
            }
        }

        public void SetPosition(TVector3 pos)
        {
            mPosition = pos;
        }

        public void SetPosition(float x, float y, float z)
        {
            SetPosition(new TVector3(x, y, z));
        }

        public void IncPosition(TVector3 pos)
        {
            mPosition += pos;
        }

        public void IncPosition(float x, float y, float z)
        {
            IncPosition(new TVector3(x, y, z));
        }

        public void SetRotation(TAngle3 rot)
        {
            mRotation = rot;
        }

        public TAngle3 GetRotation()
        {
            return mRotation;
        }

        public void IncRotation(TAngle3 rot)
        {
            mRotation += rot;
        }

        public TVector3 GetPosition()
        {
            // Inheriting nodes report the translation of the combined world matrix. For example, a
            // child at local (1,0,0) under an unrotated parent at (5,0,0) reports (6,0,0). Other
            // nodes return their local position.
            return InheritTransforms() ? GetWorldMatrix().GetPosition() : mPosition;
        }

        internal CMatrix GetWorldMatrix()
        {
            // This is recomputed on every call, and the parent's call recurses further up the
            // chain, so the cost grows with hierarchy depth.
            mWorldMatrix.FromPositionRotation(mPosition, mRotation);

            // If this scene node inherits the transformations of its parent, we have to combine the transformations
            if (InheritTransforms() && this.GetParent() != null)
                mWorldMatrix.Multiply(this.GetParent().GetWorldMatrix());

            return mWorldMatrix;
        }

        public int GetRenderOrder()
        {
            return mRenderOrder;
        }

        public void SetRenderOrder(int order)
        {
            mRenderOrder = order;
        }

        // Named render orders: the background layer (ground shadows) is drawn after the opaque
        // scene at order 0, like the road shadow.
        public enum ERenderOrder
        {
            BACKGROUND = 10
        }

        public void SetRenderOrder(ERenderOrder order)
        {
            SetRenderOrder((int)order);
        }

        public void SetMinDistance(float dist)
        {
            mMinDistance = dist;
        }

        public void SetMaxDistance(float dist)
        {
            mMaxDistance = dist;
        }

        internal void CalcSqDistToCam(TVector3 camPos)
        {
            // The squared length avoids a square root; GetPosition makes this a world-space
            // distance for inheriting nodes.
            mSqDistToCam = (camPos - GetPosition()).LengthSq();
        }

        public float GetSqDistToCam()
        {
            return mSqDistToCam;
        }

        // Can be overloaded in inheriting class
        public virtual bool IsRenderable()
        {
            return false;
        }

        public virtual bool IsTransparent()
        {
            return false;
        }

        // Renders the scene node
        // Has to be implemented in the inheriting class which is derived from this one
        internal virtual void Render(CCamera cam)
        {
        }

        // Can be overloaded
        protected virtual bool InheritTransforms()
        {
            return false;
        }

        // Can be overloaded
        internal virtual bool InCameraFrustum(CCamera cam)
        {
            return true;
        }

        internal virtual bool WithinViewDistance()
        {
            // The minimum is inclusive and the maximum exclusive. With min 2 and max 10, squared
            // distances from 4 up to but not including 100 pass.
            return mSqDistToCam >= mMinDistance * mMinDistance && mSqDistToCam < mMaxDistance * mMaxDistance;
        }
    }
}
