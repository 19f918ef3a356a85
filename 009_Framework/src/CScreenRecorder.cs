using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

/// <summary>
/// Captures the back buffer of the scene into a pixel buffer
/// </summary>
public class CScreenRecorder : GameComponent
{        
    #region Member Variables

    // Reference to this class
    private static CScreenRecorder mInstance;

    // This texture is fed to the 'GraphicsDevice' and hence will contain a copy of the swap chain
    private ResolveTexture2D mResolveTexture;

    // Used to get width of the frame buffer in pixels
    private int mScreenWidth;
    
    // Used to get height of the frame buffer in pixels
    private int mScreenHeight;

    // The colour 'array' updated on each capture
    private Color[] mPixelBuffer;

    #endregion Member Variables

    #region Methods

    /// <summary>
    /// Constructor called
    /// </summary>
    /// <param name="game">Game</param>
    public CScreenRecorder(Game game)
        : base(game)
    {
        // Keep a global reference to this instance
        mInstance = this;

        // The texture that the display will be resolved to is created in Initialize
        mResolveTexture = null;

        // Colour buffer
        mPixelBuffer = null;
    }

    /// <summary>
    /// Initializes the component and creates the resolve texture and pixel buffer.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
   
        // Get Values of the 'PresentationParameters'
        mScreenWidth  = Game.GraphicsDevice.PresentationParameters.BackBufferWidth;
        // The buffer size is fixed when the component initialises. A later change to the back
        // buffer size is not picked up.
        mScreenHeight = Game.GraphicsDevice.PresentationParameters.BackBufferHeight;
        
        // Create the 'resolve' texture that sits inbetween the 'GraphicsDevice' and 'Backbuffer'
        mResolveTexture = new ResolveTexture2D(Game.GraphicsDevice,
                                               mScreenWidth,
                                               mScreenHeight, 
                                               1, 
                                               Game.GraphicsDevice.PresentationParameters.BackBufferFormat);

        // Create the 'colour' buffer
        mPixelBuffer = new Color[mScreenWidth * mScreenHeight];
    }

    /// <summary>
    /// Updates the Component
    /// </summary>
    /// <param name="gameTime">Game Time</param>
    public override void Update(GameTime gameTime)
    {
        base.Update(gameTime);
    }

    /// <summary>
    /// Returns a global access of this class
    /// </summary>
    /// <returns>Class Reference</returns>
    public static CScreenRecorder Global()
    {
        return mInstance;
    }

    /// <summary>
    /// Captures the back buffer and copies it into the pixel buffer
    /// </summary>
    public void Capture()
    {
        // Capture does nothing before Initialize has created the texture and buffer.
        if( mResolveTexture != null )
        {
            // Copy the back buffer to the resolve texture
            Game.GraphicsDevice.ResolveBackBuffer(mResolveTexture);

            // Copy the RenderTarget data to the 'pixel buffer'
            mResolveTexture.GetData(mPixelBuffer);                  
        }
    }

    private void SaveFrameToDisk(Object stateInfo)
    {            
    }
    #endregion Methods
}
