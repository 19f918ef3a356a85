/*
 * Base scene node for meshes; it stores a transparency flag and a depth bias and routes shader
 * selection to subclasses. The public SetShader overloads create a shader by name through CEngine
 * and pass it to the protected virtual overload, which does nothing here. Shader queries report no
 * shaders until a subclass overrides them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
    public class CMesh : CSceneNode
    {
        // Member variables
        protected bool mTransparent;
        private float mDepthBias;          // Bias for z-buffer test -> better rendering of coincident surfaces

        // A constructor can't be called directly, only by inheriting classes
        protected CMesh()
        {
            mTransparent = false;
            mDepthBias = 0.0f;
        }

        public virtual int GetShaderCount()
        {
            return 0;
        }

        public virtual CShader GetShader(int index)
        {
            return null;
        }

        public CShader GetShader()
        {
            // Index 0 is the main shader; in the base class this is null.
            return GetShader(0);
        }

        // Can be overloaded
        public virtual void ReplaceMainColor(TColor col)
        {
        }

        // Public functions
        public void SetShader(string shaderName, string technique)
        {
            CShader shader = CEngine.CreateShader(shaderName);
            // If the engine returns no shader for the name, the mesh keeps its current one.
            if (shader != null)
                SetShader(shader, technique);
        }

        public void SetShader(string shaderName)
        {
            // The technique is passed as null, which CEditMesh treats as no technique to select.
            SetShader(shaderName, null);
        }

        // Has to be overwritten by inheriting classes
        protected virtual void SetShader(CShader shader, string technique)
        {
        }

        public void SetDepthBias(float bias)
        {
            mDepthBias = bias;
        }

        public float GetDepthBias()
        {
            return mDepthBias;
        }

        public override bool IsRenderable()
        {
            return true;
        }

        public override bool IsTransparent()
        {
            return mTransparent;
        }

        internal virtual BoundingSphere GetBoundingSphere()
        {
            return new BoundingSphere();
        }
    }
}
