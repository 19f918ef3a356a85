using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
    // Post Processor blits rendered scene into the back buffer. It can optionally apply a shader to the scene
    // during the blitting process, which allows effects from simple blur or color tinting to complex
    // radial blur used for depth-of-field effect. Shader programmers are responsible for writing shaders they
    // require.
    // Post Processor is used during rendering process and is not directly usable by game programmers.
    //
    // MRT support: to use the shader with 2 source textures, construct the instance with sourceScene2.
    // During post processing pass, the first texture will be read from sourceScene1 and second will be read
    // from sourceScene2 while both textures will be piped to the shader.

    /////////////////////////////////////////////////////////////////
    // internal

    internal class CPostProcessor
    {
        ///////////////
        // methods

        internal CPostProcessor(CScene source1, CScene source2, int destWidth, int destHeight, CShader shader)
        {
            mSourceScene1 = source1;
            mSourceScene2 = source2;
            mDestRect = new Rectangle();
            mDestRect.X = 0;
            mDestRect.Y = 0;
            mDestRect.Width = destWidth;
            mDestRect.Height = destHeight;
            // The shader is cloned so that turning off depth test and write does not touch the
            // caller's shader; passing null throws here.
            mShader = shader.Clone();
            mShader.EnableDepthTest(false);
            mShader.EnableDepthWrite(false);
        }

        internal void Render(SpriteBatch batch)
        {
            Texture2D sourceTexture = mSourceScene1.GetRenderTarget();
            if (sourceTexture != null && batch != null)
            {
                GraphicsDevice device = CEngine.GetDevice();

                // prepare scene rendering
                batch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.SaveState); // we do not want to write alpha values into the render target because the value is used by coronas as a mask during corona rendering
                // Clamp addressing stops filtering from bleeding pixels from the opposite edge of
                // the scene.
                device.SamplerStates[0] = SamplerState.LinearClamp;

                // prepare post processing effect source and shader
                if (mShader != null)
                {
                    if (mSourceScene2 != null)
                    {
                        Texture2D sourceTexture2 = mSourceScene2.GetRenderTarget();
                        if (sourceTexture2 != null)
                        {
                            // The second scene is bound to sampler 1 for the shader to read; it is
                            // ignored when no shader is set.
                            device.Textures[1] = sourceTexture2;
                            device.SamplerStates[1] = SamplerState.LinearClamp;
                        }
                    }
                    mShader.BeginDraw();
                }

                // render scene
                batch.Draw(sourceTexture, mDestRect, Color.White);

                // end post processing effect
                if (mShader != null)
                {
                    mShader.EndDraw();
                }

                // clear texture 2 to avoid assert in xna framework when frame ends
                device.Textures[1] = null;

                // end scene rendering
                batch.End();
            }
        }


        internal CShader GetShader()
        {
            return mShader;
        }

        ///////////////
        // variables

        private CScene mSourceScene1;
        private CScene mSourceScene2;
        private Rectangle mDestRect;
        private CShader mShader;

    }//class CPostProcessor

}//namespace Framework.Gfx
