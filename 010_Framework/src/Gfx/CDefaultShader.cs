using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Framework.Gfx
{
	//-------------------------------------------------------------
	//!  Class representing the default shader (Basic Effect).
	//!  Stores information about buffers and other variables
	//!  used by this kind of shader.
	//!
	internal class CDefaultShader : CShader
	{
		//-------------------------------------------------------------
		//!  Constructor.
		//!  Allocates a new BasicEffect automatically.
		//!  
		//!
		internal CDefaultShader() 
		{
			// Builds an effect on the engine device with no shared effect pool.
			mBasic = new BasicEffect(CEngine.GetDevice());
		}

		//-------------------------------------------------------------
		//!  Constructor.
		//!  \param basic The basic effect instance to wrap.
		//!  
		//!
		internal CDefaultShader(BasicEffect basic) 
		{
			mBasic = basic;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to return the basic effect instance.
		//!  \returns The basic effect
		//!  
		//!
		internal override Effect GetEffect()
		{
			return mBasic;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to query if shader has any
		//!  alpha value  in material.
		//!  \returns  True if has any alpha value, else false
		//!  
		//!
		public override bool HasTransparency()
		{
			// Any alpha below 1 marks the material as transparent.
			return mBasic.Alpha < 1.0f;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to query if the shader have
		//!  any specular color component enabled.
		//!  \returns  True if has any specular color component, else false
		//!  
		//!
		internal override bool HasSpecular()
		{
			// Specular counts only when the RGB vector length exceeds 0.2, so very dim specular
			// colours are ignored.
			return mBasic.SpecularColor.Length() > 0.2f;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to update the camera matrices
		//!  and for using them in vertex or pixel shader.
		//!  \param node The scene node to get the local matrix
		//!  \param cam The camera to get projection and view matrix
		//!  
		internal override void SetMatrices(CSceneNode node, CCamera cam)
		{
			// A null node draws in world space with the identity matrix.
			mBasic.World = (node!=null)?node.GetWorldMatrix().ToXnaMatrix():Matrix.Identity;
			mBasic.View = cam.GetViewMatrix();
			mBasic.Projection = cam.GetProjectionMatrix();
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to enable lighting and set resulting values
		//!  \param enable True if enable lighting
		//!  \param perPixel True for calculating per-pixel lighting
		//!  
		internal override void EnableLighting( bool enable, bool perPixel )
		{
			mBasic.LightingEnabled = enable;
			mBasic.PreferPerPixelLighting = perPixel;
			if (enable)
			{
				// Sets up the three default lights, which also replaces the ambient colour, so
				// ambient must be set after this call.
				mBasic.EnableDefaultLighting();
				// reduce ambient light in 50% to get more contrast
				mBasic.AmbientLightColor = mBasic.DiffuseColor * 0.5f;
			}
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to enable vertex color value
		//!  it's used if there is any per-vertex color in the model
		//!  \param enable True to enable vertex color
		//!
		//!  
		internal override void EnableVertexColor( bool enable )
		{
			mBasic.VertexColorEnabled = enable;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to return the material diffuse TColor
		//!  \returns The TColor of the material
		//!  
		//!
		public override TColor GetMaterialColor()
		{
			TColor color = new TColor( mBasic.DiffuseColor );
			color.SetAlpha( mBasic.Alpha );
			return color;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to return the specular TColor
		//!
		//!  \returns The specular TColor of the material
		//!  
		internal override TColor GetSpecularColor()
		{
			TColor color = new TColor( mBasic.SpecularColor );
			return color;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to set the diffuse texture.
		//!  \param index The index of the texture to set
		//!  \param textureName The name of the texture to load and set to shader
		//!  
		//!
		public override void SetDiffuseTexture(int index, string textureName)
		{
			// The index is ignored; this effect has a single texture slot.
			mBasic.Texture = CEngine.LoadTexture(textureName);
			mBasic.TextureEnabled = true;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to set the diffuse texture.
		//!  \param index The index of the texture to set
		//!  \param tex The texture to set
		//!  
		//!
		internal override void SetDiffuseTexture( int index, Texture2D tex )
		{
			mBasic.Texture = tex;
			mBasic.TextureEnabled = true;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to get the diffuse texture.
		//!  \param index The index of the texture to get
		//!  \returns The Texture2D setted as uniform variable
		//!  
		//!
		internal override Texture2D GetDiffuseTexture( int index )
		{
			return mBasic.Texture;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to call the Begin method to start
		//!  an effect.
		//!  
		internal override void BeginDraw()
		{
			// The base hook runs before the effect starts so shared state is set first.
			base.BeginDraw();
			mBasic.Begin();
			// Only the first pass of the current technique is used.
			mBasic.CurrentTechnique.Passes[0].Begin();
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CShader to call the End method to end
		//!  an effect.
		//!  
		internal override void EndDraw()
		{
			// Ends in reverse order of BeginDraw: pass, effect, then base.
			mBasic.CurrentTechnique.Passes[0].End();
			mBasic.End();
			base.EndDraw();
		}

		BasicEffect mBasic;
	};
}
