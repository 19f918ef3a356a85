/*
 * Applies an old-film look as a full-screen post effect. Each Draw advances a noise frame once
 * every four draws, cycling through 22 frames, and binds it to texture slot 1. It then adds a
 * small random drift to Displacement, which resets every 60 draws. Finally it pushes Displacement
 * and Padding to the shader and redraws the resolved scene through it. LoadParameters must run
 * before Draw so the parameter handles exist.
 */
using IceCream;
using IceCream.Attributes;
using IceCream.Drawing;
using IceCream.Exceptions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zenvozo.Shaders
{
    [IceEffect( "OldMovieEffect" )]
    public class OldMovieEffect : IceEffect
    {
        #region Accessors

        public Vector2 RandomCoord1 { get; set; }

        public Vector2 Displacement { get; set; }

        public bool Padding { get; set; }

        #endregion

        #region Members

        EffectParameter parameter_Padding;
        EffectParameter parameter_Displacement;

        Vector2 displacementDirection;

        int _noiseFrame;
        int _frame;

        #endregion

        #region Constructor

        public OldMovieEffect()
            : base( AssetScope.Common, "OldMovieEffect" )
        {
            ParametersProperties = null;
            _noiseFrame = 0;
            Padding = false;
        }

        #endregion

        #region System

        public override void Draw( SpriteBatch spriteBatch )
        {
            if ( _frame % 4 == 0 )
            {
                _noiseFrame++;

                // Frames cycle through indices 0 to 21. The first draw already advances the index
                // to 1.
                if ( _noiseFrame > 21 )
                {
                    _noiseFrame = 0;
                }
            }

            DrawingManager.GraphicsDevice.Textures[1] = GM_Game.Noise8MMFrames[_noiseFrame];
            _frame++;

            RandomCoord1 = new Vector2( Randomizer.Float( 0, 1 ), Randomizer.Float( 0, 1 ) );
            // Each draw moves Displacement by (r - 0.5) * 0.002 per axis, with X further divided
            // by 10. For r between 0 and 1, that is at most 0.001 on Y and 0.0001 on X.
            displacementDirection = RandomCoord1 - new Vector2( 0.5f );
            displacementDirection.X /= 10;

            Displacement += displacementDirection * 0.002f;

            // Clearing the drift every 60 draws keeps the wobble from building up into a lasting
            // offset.
            if ( _frame % 60 == 0 )
            {
                Displacement = Vector2.Zero;
            }

            parameter_Displacement.SetValue( Displacement );
            parameter_Padding.SetValue( Padding );

            DrawingManager.RenderTargetManager.ResolveToTexture( RenderTargetInstance.Target0 );

            DrawFullScreenQuad( spriteBatch, DrawingManager.RenderTargetManager.GetTexture( RenderTargetInstance.Target0 ), Effects[0] );
        }

        public override void SetParameters( IceEffectParameters parameters )
        {
        }

        public override void LoadParameters()
        {
            parameter_Displacement = Effects[0].Parameters["Displacement"];
            parameter_Padding = Effects[0].Parameters["Padding"];
        }

        #endregion
    }
}
