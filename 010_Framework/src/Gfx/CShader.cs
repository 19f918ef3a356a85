/*
 * Base for rendering shaders. It holds per-material render-state flags and declares many virtual
 * parameter setters that do nothing here, so any parameter can be set on any shader and only
 * subclasses that override it react. Create picks the subclass from the effect's type. BeginDraw
 * and EndDraw bracket a draw, moving engine state away from its default only where a flag asks for
 * it and moving it back afterwards.
 */
using Microsoft.Xna .Framework.Graphics;

namespace Framework.Gfx
{
    public class CShader
    {
        bool mAlphaTest;
        bool mAlphaBlend;
        bool mAdditiveAlpha;
        bool mDepthTest;
        bool mDepthWrite;
        bool mStencil;

        /// <summary>
        /// These defaults match the engine state EndDraw restores: depth test and depth write on;
        /// alpha test, alpha blending and stencil off.
        /// </summary>
        protected CShader()
        {
            mAlphaTest = false;
            mAlphaBlend = false;
            mAdditiveAlpha = false;
            mDepthTest = true;
            mDepthWrite = true;
            mStencil    = false;
        }

        internal static CShader Create(Effect effect)
        {
            // A BasicEffect is wrapped by CDefaultShader; any other effect, including null, goes
            // to CCustomShader.
            BasicEffect basicEffect = effect as BasicEffect;
            if (basicEffect != null)
            {
                return new CDefaultShader(basicEffect);
            }
            else
            {
                return new CCustomShader(effect);
            }
        }

        internal virtual Effect GetEffect()
        {
            return null;
        }

        public virtual bool HasTransparency()
        {
            return false;
        }

        internal virtual void SetMatrices(CSceneNode node, CCamera cam)
        {
        }

        internal virtual void EnableLighting(bool enable, bool perPixel)
        {
        }

        internal virtual void EnableVertexColor(bool enable)
        {
        }

        public virtual void SetLight(int index, TVector3 dir, TColor color)
        {
        }

        public virtual void SetAmbientColor(TColor color)
        {
        }

        public virtual void SetMaterialColor(TColor color)
        {
        }

        public virtual TColor GetMaterialColor()
        {
            // The base getters return a default TColor and a null texture, and CopyParameters
            // passes these on when the source does not override them.
            return new TColor();
        }

        internal virtual bool HasSpecular()
        {
            return false;
        }

        internal virtual void EnableSpecular(bool enable)
        {
        }

        public virtual void SetSpecularColor(int index, TColor color)
        {
        }

        internal virtual TColor GetSpecularColor()
        {
            return new TColor();
        }

        public virtual void SetDiffuseTexture(int index, string textureName)
        {
        }

        internal virtual void SetDiffuseTexture(int index, Texture2D tex)
        {
        }

        internal virtual Texture2D GetDiffuseTexture(int index)
        {
            return null;
        }

        public virtual void SetNormalMap(int index, string textureName)
        {
        }

        internal virtual void SetNormalMap(int index, Texture2D tex)
        {
        }

        public virtual void SetFlipNormalMapZSign(bool flip)
        {
        }

        public virtual void SetEnvironmentMap(string textureName)
        {
        }

        public virtual void SetShadowMap(CScene scene)
        {
        }

        public virtual void SetShininess(float shininess)
        {
        }

        public virtual void SetSpecularPower(float power)
        {
        }

        public virtual void SetReflectivity(float amount)
        {
        }

        public virtual void SetFogColor(TColor color)
        {
        }

        public virtual void SetFogEnabled(bool enabled)
        {
        }

        public virtual void SetFogDistance(float dist)
        {
        }

        public virtual void SetTexCoordRepeat(float x, float y)
        {   
        }
      
        public virtual void SetTexCoordScale(float scale)
        {
        }

        public virtual void SetTexCoordScroll(float x, float y)
        {
        }

        public virtual void SetTexCoordStep(float x, float y)
        {
        }
  
        public virtual void SetCurrentTime(float time)
        {
        }

        public virtual void SetParticleDuration(float duration)
        {
        }

        public virtual void SetGravity(float gravity)
        {
        }

        public virtual void SetParticleScale(float scale)
        {
        }

        public virtual void SetBloomThreshold(float threshold)
        {
        }

        public virtual void SetBloomIntensity(float intensity)
        {
        }

        public virtual void SetBloomSaturation(float saturation)
        {   
        }

        public void EnableAlphaTest(bool enable)
        {
            mAlphaTest = enable;
        }

        public void EnableAlphaBlend(bool enable)
        {
            mAlphaBlend = enable;
        }

        public void EnableAdditiveAlpha(bool enable)
        {
            mAdditiveAlpha = enable;
        }

        public void EnableDepthTest(bool enable)
        {
            mDepthTest = enable;
        }

        public void EnableDepthWrite(bool enable)
        {
            mDepthWrite = enable;
        }

        public void EnableStencil(bool enable)
        {
            mStencil = enable;
        }

        internal virtual void BeginDraw()
        {
            // Only flags that differ from the defaults touch engine state, so drawing with default
            // flags leaves the current state alone.
            if (mAlphaTest)
            {
                CEngine.EnableAlphaTest(true);
            }

            if (mAlphaBlend)
            {
                CEngine.EnableAlphaBlend(true, mAdditiveAlpha);
            }

            if (!mDepthTest)
            {
                CEngine.EnableDepthTest(false);
            }

            if (!mDepthWrite)
            {
                CEngine.EnableDepthWrite(false);
            }

            if (mStencil)
            {
                CEngine.EnableStencil(true);
            }
        }

        internal virtual void EndDraw()
        {
            // EndDraw has to see the same flags as the matching BeginDraw, because changing a flag
            // between the two calls leaves engine state switched. It restores fixed defaults, not
            // whatever was set before BeginDraw.
            if (mAlphaTest)
            {
                CEngine.EnableAlphaTest(false);
            }

            if (mAlphaBlend)
            {
                CEngine.EnableAlphaBlend(false, false);
            }

            if (!mDepthTest)
            {
                CEngine.EnableDepthTest(true);
            }

            if (!mDepthWrite)
            {
                CEngine.EnableDepthWrite(true);
            }

            if (mStencil)
            {
                CEngine.EnableStencil(false);
            }
        }

        /// <summary>
        /// Copies the diffuse texture and specular color from slot 0 only, plus the material color,
        /// the specular flag and the render flags; the stencil flag is not copied. The
        /// destination's overrides decide what the texture and color calls actually do.
        /// </summary>
        internal static void CopyParameters(CShader source, CShader dest)
        {
            dest.SetDiffuseTexture(0, source.GetDiffuseTexture(0));
            dest.SetMaterialColor(source.GetMaterialColor());
            dest.EnableSpecular(source.HasSpecular());
            dest.SetSpecularColor(0, source.GetSpecularColor());
            dest.mAlphaBlend    = source.mAlphaBlend;
            dest.mAlphaTest     = source.mAlphaTest;
            dest.mAdditiveAlpha = source.mAdditiveAlpha;
            dest.mDepthTest     = source.mDepthTest;
            dest.mDepthWrite    = source.mDepthWrite;
        }

        /// <summary>
        /// The base returns the same instance, so without an override a clone shares all of its
        /// state with the source.
        /// </summary>
        internal virtual CShader Clone()
        {
            return this;
        }

        internal virtual void SelectTechnique(string technique)
        {
        }
    }
}
