/*
 * Wraps a private copy of an XNA Effect and writes per-object render state into its named HLSL
 * parameters: camera matrices, lights, material, fog, texture coordinates, particle and bloom
 * values, and a shadow map. Each setter first finds its parameter by name and does nothing when
 * the effect does not declare it, so one class can drive effects with different parameter sets.
 * Some setters also record flags that later calls read: material alpha sets transparency, the
 * specular flag zeroes shininess and reflectivity, and a null first diffuse texture makes
 * SelectTechnique prefer an "Untextured" technique. A draw sets the technique and parameters
 * first, then wraps rendering in BeginDraw and EndDraw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
    // encapsulated shader

    // shader class serves to encapsulate all the state that's sent to the GPU, like
    // matrices and whatever else needs to be sent before rendering an object. It serves
    // as a single entry point for all that state and abstracts away things that should be
    // the same everywhere.
    // For example scene class can set ambient color on all shaders, but if we use shader
    // class for this, we can set the ambient lighting only on shaders that need it.
    internal class CCustomShader : CShader
    {
        /// <summary>
        /// Clone made in the constructor and owned by this instance, so parameter values set here
        /// do not change the effect it was copied from.
        /// </summary>
        Effect HLSLEffect;
        /// <summary>
        /// Parameters looked up once in the constructor; each is null when the effect lacks that
        /// name, which is why every use is guarded.
        /// </summary>
        EffectParameter WorldParam;
        EffectParameter ViewParam;
        EffectParameter ProjectionParam;
        EffectParameter WorldViewProjectionParam;
        EffectParameter FarClipDistanceParam;
        EffectParameter CameraPositionParam;
        EffectParameter CameraRightParam;
        EffectParameter TexCoordScrollParam;
        EffectParameter ShadowMapParam;
        EffectParameter ShadowViewProjectionParam;
        /// <summary>
        /// Scene that supplies the shadow texture and shadow camera in SetMatrices; while it is
        /// null the shadow parameters are left unchanged.
        /// </summary>
        CScene ShadowMapScene;
        bool Transparent = false;
        /// <summary>
        /// Read at call time by SetShininess and SetReflectivity, so EnableSpecular must come
        /// before them to take effect.
        /// </summary>
        bool SpecularEnabled = false;
        /// <summary>
        /// Becomes true when diffuse slot 0 receives null, and nothing shown sets it back to false,
        /// so it stays set for the life of this instance.
        /// </summary>
        bool Untextured = false;
        EffectParameter CurrentTimeParam;

        internal CCustomShader( Effect effect )
        {
            // cloning is important for performance for when there are multiple types of shaders
            HLSLEffect = effect.Clone( CEngine.GetDevice() );

            WorldParam = HLSLEffect.Parameters[ "world" ];
            ViewParam = HLSLEffect.Parameters[ "view" ];
            ProjectionParam = HLSLEffect.Parameters[ "projection" ];
            WorldViewProjectionParam = HLSLEffect.Parameters[ "worldViewProjection" ];
            FarClipDistanceParam = HLSLEffect.Parameters[ "farClipDistance" ];
            CameraPositionParam = HLSLEffect.Parameters[ "cameraPosition" ];
            CameraRightParam = HLSLEffect.Parameters[ "cameraRight" ];
            TexCoordScrollParam = HLSLEffect.Parameters[ "texCoordScroll" ];
            ShadowMapParam = HLSLEffect.Parameters[ "shadowMap" ];
            ShadowViewProjectionParam = HLSLEffect.Parameters[ "shadowViewProjection" ];
            ShadowMapScene = null;
            Transparent = false;
            SpecularEnabled = false;
            Untextured = false;
            CurrentTimeParam = HLSLEffect.Parameters[ "currentTime" ];
        }

        internal override Effect GetEffect()
        {
            return HLSLEffect;
        }

        public override bool HasTransparency()
        {
            return Transparent;
        }

        internal override void EnableSpecular( bool enable )
        {
            SpecularEnabled = enable;
        }

        /// <summary>
        /// A null node gives an identity world matrix. The combined matrix is multiplied world *
        /// view * proj, matching XNA's row-vector convention, so a point is moved to world, then
        /// view, then clip space.
        /// </summary>
        internal override void SetMatrices( CSceneNode node, CCamera cam )
        {
            Matrix view = cam.GetViewMatrix();
            Matrix proj = cam.GetProjectionMatrix();
            Matrix world = ( node != null ) ? node.GetWorldMatrix().ToXnaMatrix() : Matrix.Identity;

            if ( WorldParam != null )
                WorldParam.SetValue( world );

            if ( ViewParam != null )
                ViewParam.SetValue( view );

            if ( ProjectionParam != null )
                ProjectionParam.SetValue( proj );

            if ( WorldViewProjectionParam != null )
                WorldViewProjectionParam.SetValue( world * view * proj );

            if ( FarClipDistanceParam != null )
                FarClipDistanceParam.SetValue( cam.GetFar() );

            if ( CameraPositionParam != null )
                CameraPositionParam.SetValue( cam.GetPosition().ToXnaVector3() );

            if ( CameraRightParam != null )
                CameraRightParam.SetValue( cam.GetRight().ToXnaVector3() );

            // When the shadow scene's render target is null, the shadowMap parameter keeps
            // whatever texture it held before.
            if ( ShadowMapScene != null )
            {
                if ( ShadowMapParam != null )
                {
                    Texture2D ShadowMap = ShadowMapScene.GetRenderTarget();
                    if ( ShadowMap != null )
                        ShadowMapParam.SetValue( ShadowMap );
                }

                if ( ShadowViewProjectionParam != null )
                {
                    CCamera ShadowCam = ShadowMapScene.GetFirstCamera();
                    // The shadow camera's view and projection are combined in the same order as
                    // the main camera's, so shadow-map lookups use the same convention.
                    ShadowViewProjectionParam.SetValue( ShadowCam.GetViewMatrix() * ShadowCam.GetProjectionMatrix() );
                }
            }
        }

        /// <summary>
        /// These overloads look the name up on every call instead of caching it. The argument type
        /// picks the overload: SetFlipNormalMapZSign passes an int and lands here in the int
        /// version.
        /// </summary>
        private void SetParameter( string name, float value )
        {
            EffectParameter param = HLSLEffect.Parameters[ name ];
            if ( param != null )
                param.SetValue( value );
        }

        private void SetParameter( string name, Vector2 value )
        {
            EffectParameter param = HLSLEffect.Parameters[ name ];
            if ( param != null )
                param.SetValue( value );
        }

        private void SetParameter( string name, int value )
        {
            EffectParameter param = HLSLEffect.Parameters[ name ];
            if ( param != null )
                param.SetValue( value );
        }

        public override void SetAmbientColor( TColor color )
        {
            // Alpha is dropped because the ambient colour is sent as a Vector3.
            EffectParameter ambientColor = HLSLEffect.Parameters[ "ambientColor" ];
            if ( ambientColor != null )
                ambientColor.SetValue( color.ToXnaColor().ToVector3() );
        }

        public override void SetMaterialColor( TColor color )
        {
            EffectParameter materialColor = HLSLEffect.Parameters[ "materialColor" ];
            // Unlike the other colours, the material colour keeps alpha as a Vector4.
            if ( materialColor != null )
                materialColor.SetValue( color.ToXnaColor().ToVector4() );
            // For example, alpha 0.5 makes HasTransparency return true, and alpha 1.0 makes it
            // false again.
            Transparent = ( color.GetAlpha() < 1.0f );
        }

        public override void SetSpecularColor( int index, TColor color )
        {
            // The slot number is added to the name, so index 2 writes "specularColor2"; a slot the
            // effect lacks is ignored.
            EffectParameter specularColor = HLSLEffect.Parameters[ "specularColor" + index.ToString() ];
            if ( specularColor != null )
                specularColor.SetValue( color.ToXnaColor().ToVector3() );
        }

        public override void SetLight( int index, TVector3 dir, TColor color )
        {
            // Index 0 gives "light0Direction" and "light0Color". The direction is normalized
            // before upload, so callers may pass vectors of any nonzero length.
            EffectParameter lightDir = HLSLEffect.Parameters[ "light" + index.ToString() + "Direction" ];
            if ( lightDir != null )
                lightDir.SetValue( dir.GetNormalized().ToXnaVector3() );

            EffectParameter lightColor = HLSLEffect.Parameters[ "light" + index.ToString() + "Color" ];
            if ( lightColor != null )
                lightColor.SetValue( color.ToXnaColor().ToVector3() );
        }

        public override void SetShininess( float shininess )
        {	// disable shininess altogether if specular light is disabled, otherwise it looks odd
            // A shininess of 0 is sent whenever specular is off, whatever value was passed.
            SetParameter( "shininess", ( SpecularEnabled ) ? shininess : 0.0f );
        }

        public override void SetSpecularPower( float power )
        {
            SetParameter( "specularPower", power );
        }

        public override void SetReflectivity( float amount )
        {	// strength of the environment mapping
            // Same gate as shininess, so environment reflection is also off while specular is
            // disabled.
            amount = ( SpecularEnabled ) ? amount : 0.0f;
            SetParameter( "reflectivity", amount );
        }

        public override void SetDiffuseTexture( int index, string textureName )
        {
            // The texture is loaded by name through the engine, then passed to the Texture2D
            // overload.
            SetDiffuseTexture( index, CEngine.LoadTexture( textureName ) );
        }

        internal override void SetDiffuseTexture( int index, Texture2D tex )
        {
            EffectParameter diffuseTexture = HLSLEffect.Parameters[ "diffuseTexture" + index.ToString() ];
            if ( diffuseTexture != null )
                diffuseTexture.SetValue( tex );

            // Only a null in slot 0 marks the shader untextured; SetDiffuseTexture(1, null) leaves
            // the flag unchanged.
            if ( index == 0 && tex == null )
                Untextured = true;
        }

        public override void SetNormalMap( int index, string textureName )
        {
            SetNormalMap( index, CEngine.LoadTexture( textureName ) );
        }

        internal override void SetNormalMap( int index, Texture2D tex )
        {
            EffectParameter normalTexture = HLSLEffect.Parameters[ "normalTexture" + index.ToString() ];
            if ( normalTexture != null )
                normalTexture.SetValue( tex );
        }

        public override void SetFlipNormalMapZSign( bool flip )
        {
            // Sent as an int: true gives -1 and false gives 1.
            SetParameter( "normalMapZSign", ( flip ) ? -1 : 1 );
        }

        public override void SetEnvironmentMap( string textureName )
        {
            EffectParameter environmentMap = HLSLEffect.Parameters[ "environmentMap" ];
            if ( environmentMap != null )
                environmentMap.SetValue( CEngine.LoadTextureCube( textureName ) );
        }

        public override void SetShadowMap( CScene scene )
        {
            ShadowMapScene = scene;
        }

        public override void SetFogColor( TColor color )
        {
            EffectParameter fogColor = HLSLEffect.Parameters[ "fogColor" ];
            if ( fogColor != null )
                fogColor.SetValue( color.ToXnaColor().ToVector3() );
        }

        public override void SetFogEnabled( bool enabled )
        {
            // The flag is sent as a float, 1.0 for on and 0.0 for off.
            SetParameter( "fogEnabled", enabled ? 1.0f : 0.0f );
        }

        public override void SetFogDistance( float dist )
        {
            SetParameter( "fogDistance", dist );
        }

        public override void SetTexCoordRepeat( float x, float y )
        {
            SetParameter( "texCoordRepeat", new Vector2( x, y ) );
        }

        public override void SetTexCoordScale( float scale )
        {
            SetParameter( "texCoordScale", scale );
        }

        public override void SetTexCoordScroll( float x, float y )
        {
            // Uses the cached parameter, like SetCurrentTime, instead of a lookup by name.
            if ( TexCoordScrollParam != null )
                TexCoordScrollParam.SetValue( new Vector2( x, y ) );
        }

        public override void SetTexCoordStep( float x, float y )
        {
            SetParameter( "texCoordStep", new Vector2( x, y ) );
        }

        public override void SetCurrentTime( float time )
        {
            if ( CurrentTimeParam != null )
                CurrentTimeParam.SetValue( time );
        }

        public override void SetParticleDuration( float duration )
        {
            SetParameter( "particleDuration", duration );
        }

        public override void SetGravity( float gravity )
        {
            SetParameter( "gravity", gravity );
        }

        public override void SetParticleScale( float scale )
        {
            SetParameter( "particleScale", scale );
        }

        public override void SetBloomThreshold( float threshold )
        {
            SetParameter( "bloomThreshold", threshold );
        }

        public override void SetBloomIntensity( float intensity )
        {
            SetParameter( "bloomIntensity", intensity );
        }

        public override void SetBloomSaturation( float saturation )
        {
            SetParameter( "bloomSaturation", saturation );
        }

        /// <summary>
        /// The base runs first. SaveStateMode.None means device state changed by the effect is not
        /// restored at End, and only pass 0 of the current technique is applied.
        /// </summary>
        internal override void BeginDraw()
        {
            base.BeginDraw();

            HLSLEffect.Begin( SaveStateMode.None );
            HLSLEffect.CurrentTechnique.Passes[ 0 ].Begin();
        }

        /// <summary>
        /// Undoes BeginDraw in reverse order: pass, then effect, then base.
        /// </summary>
        internal override void EndDraw()
        {
            HLSLEffect.CurrentTechnique.Passes[ 0 ].End();
            HLSLEffect.End();

            base.EndDraw();
        }

        /// <summary>
        /// The new instance clones this instance's effect again and starts with its own defaults:
        /// not transparent, specular off, textured, and no shadow scene.
        /// </summary>
        internal override CShader Clone()
        {
            return new CCustomShader( HLSLEffect );
        }

        /// <summary>
        /// Call this after setting diffuse slot 0, since the untextured flag is read here. For
        /// example, with "Lit" and the flag set, it tries "LitUntextured" and keeps "Lit" if that
        /// technique does not exist.
        /// </summary>
        internal override void SelectTechnique( string technique )
        {
            HLSLEffect.CurrentTechnique = HLSLEffect.Techniques[ technique ];

            if ( Untextured )
            {	// when the shader is untextured, it needs a different technique
                EffectTechnique untex = HLSLEffect.Techniques[ technique + "Untextured" ];
                if ( untex != null )
                    HLSLEffect.CurrentTechnique = untex;
            }
        }
    }
}
