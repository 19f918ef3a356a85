/*
 * Draws a flat water rectangle at height mPosY, spanning 0 to mSizeX in X and 0 to mSizeZ in Z, as
 * a four-vertex triangle strip. Its shader is set up once from the parameters. Each Render call
 * shifts the texture coordinates along one axis before the base mesh draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
    /////////////////////////////////////////////////////////////////
    // internal

    internal class CWater : CEditMesh
    {
        ///////////////
        // methods

        internal CWater(TWaterParams param)
            : base(4, 0, PrimitiveType.TriangleStrip, VertexPositionColorTexture.VertexElements, VertexPositionColorTexture.SizeInBytes, true)
        {
            mParams = param;
            mScroll = 0.0f;
            mTransparent = true;

            // setup vertices defining water geometry

            VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[4];
            float maxx = param.mSizeX;
            float maxz = param.mSizeZ;
            // The vertices zig-zag so the strip forms two triangles. U runs from 1 at x = 0 to 0
            // at maxx, and V from 1 at z = 0 to 0 at maxz.
            vertices[0].Position = new Vector3(0.0f, param.mPosY, 0.0f);
            vertices[0].Color = Color.White;
            vertices[0].TextureCoordinate = new Vector2(1.0f, 1.0f);
            vertices[1].Position = new Vector3(maxx, param.mPosY, 0.0f);
            vertices[1].Color = Color.White;
            vertices[1].TextureCoordinate = new Vector2(0.0f, 1.0f);
            vertices[2].Position = new Vector3(0.0f, param.mPosY, maxz);
            vertices[2].Color = Color.White;
            vertices[2].TextureCoordinate = new Vector2(1.0f, 0.0f);
            vertices[3].Position = new Vector3(maxx, param.mPosY, maxz);
            vertices[3].Color = Color.White;
            vertices[3].TextureCoordinate = new Vector2(0.0f, 0.0f);
            SetVertices(vertices);

            // setup shader

            if (!string.IsNullOrEmpty(param.mShaderName))
                SetShader(param.mShaderName, null);
            // GetShader(0) is configured either way. SetShader is called only when a shader name
            // is given.
            GetShader(0).EnableAlphaBlend(true);
            GetShader(0).SetDiffuseTexture(0, param.mMaskTexture);
            GetShader(0).SetNormalMap(0, param.mNormalMap);
            // Both lights share one direction and differ only in color.
            GetShader(0).SetLight(0, param.mLightDirection, param.mColor1);
            GetShader(0).SetLight(1, param.mLightDirection, param.mColor2);
            GetShader(0).SetSpecularColor(0, param.mSpecularColor);
            GetShader(0).SetShininess(param.mShininess);
            GetShader(0).SetSpecularPower(param.mSpecularPower);
            GetShader(0).SetFogEnabled(param.mFogEnabled);
            GetShader(0).SetFogColor(param.mFogColor);
            GetShader(0).SetFogDistance(param.mFogDistance);
            GetShader(0).SetTexCoordRepeat(param.mTextureRepeatX, param.mTextureRepeatZ);
            GetShader(0).SetTexCoordScale(2.0f);
        }

        internal override void Render(CCamera cam)
        {
            // scroll the texture coords
            GetShader(0).SetTexCoordScroll(0.0f, mScroll);
            // The scroll grows by a fixed amount per Render call, not per elapsed time, and the
            // shader receives the value from before this increment. Wrapping keeps it in 0 to 1,
            // so 0.98 plus 0.05 becomes 0.03.
            mScroll += mParams.mScrollSpeed;
            if (mScroll >= 1.0f)
                mScroll -= 1.0f;

            base.Render(cam);
        }

        ///////////////
        // variables

        private TWaterParams mParams;
        private float mScroll;

    }//class CWater

}//namespace Framework.Gfx
