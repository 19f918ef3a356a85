/*
 * A 2D scene node that draws either a texture or a line of text through a SpriteBatch shared by
 * every sprite. The constructor used decides the mode: Render takes the texture path when no font
 * is set, otherwise it draws non-empty text. The batch is a static that the scene renderer sets
 * before drawing sprites, so Render does nothing while it is null or while the sprite is disabled.
 * Text centring is computed ahead of time by CalcTextOffset and refreshed by the setters that
 * change the text or the destination size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Framework.Gui;

namespace Framework.Gfx
{
	public class CSprite : CSceneNode
	{
		private Texture2D mTexture;
		private TColor mColor;
		private SpriteFont mFont;
		private string mText;
		private int mSourceWidth;
		private int mSourceHeight;
		private int mDestWidth;
		private int mDestHeight;
		private Vector2 mTextOffset;
		private bool mCenterText;
		private bool mFlipHorizontal;
		private bool mEnabled;
		private bool mBorder;
		/// <summary>
		/// Shared by every sprite; null until SetBatch is called.
		/// </summary>
		private static SpriteBatch mBatch;

		/// <summary>
		/// Texture mode: with no font, Render always takes the texture branch.
		/// </summary>
		internal CSprite(Texture2D texture)
		{
			mTexture = texture;
			mColor = new TColor(1.0f);
			mFont = null;
			mText = null;
			mSourceWidth = 0;
			mSourceHeight = 0;
			mDestWidth = 0;
			mDestHeight = 0;
			mTextOffset = new Vector2();
			mCenterText = false;
			mFlipHorizontal = false;
			mEnabled = true;
			mBorder = false;
		}

		/// <summary>
		/// Text mode. When centring, the offset is computed at once against a destination size of
		/// zero, e.g. text 100 pixels wide gives an X offset of -50 until a destination width is
		/// set.
		/// </summary>
		internal CSprite(SpriteFont font, string text, bool center)
		{
			mTexture = null;
			mColor = new TColor(1.0f);
			mFont = font;
			mText = text;
			mSourceWidth = 0;
			mSourceHeight = 0;
			mDestWidth = 0;
			mDestHeight = 0;
			mTextOffset = new Vector2();
			mCenterText = center;
			mFlipHorizontal = false;
			mEnabled = true;
			mBorder = false;
			CalcTextOffset();
		}

		internal static void SetBatch(SpriteBatch batch)
		{
			mBatch = batch;
		}

		public override bool IsRenderable()
		{
			return true;
		}

		internal override void Render(CCamera cam)
		{
			if( mBatch != null && mEnabled )
			{
				if( mFont == null )
				{	// Texture based
					Rectangle sourceRect = new Rectangle();
					Rectangle destRect = new Rectangle();
					sourceRect.X = 0;
					sourceRect.Y = 0;
					// A zero source or destination size means the full texture size; the source
					// rectangle always starts at the texture's top-left corner.
					sourceRect.Width = (mSourceWidth == 0) ? mTexture.Width : mSourceWidth;
					sourceRect.Height = (mSourceHeight == 0) ? mTexture.Height : mSourceHeight;
					// Position is cast to int, so 10.7 becomes 10.
					destRect.X = (int)GetPosition().mX;
					destRect.Y = (int)GetPosition().mY;
					destRect.Width = (mDestWidth == 0) ? mTexture.Width : mDestWidth;
					destRect.Height = (mDestHeight == 0) ? mTexture.Height : mDestHeight;

					SpriteEffects effects = (mFlipHorizontal) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

					mBatch.Draw(mTexture, destRect, new Rectangle?(sourceRect), mColor.ToXnaColor(), 0.0f, Vector2.Zero, effects, 0.0f);
				}
				else if( mText != null && mText.Length > 0 )
				{	// Text based
					// Text is drawn with the window manager's scale, the same scale CalcTextOffset
					// measured with, so the centring offset matches the drawn size.
					Vector2 pos = GetPosition().ToXnaVector2XY() + mTextOffset;
					Vector2 scale = CWindowManager.GetScaleVector();
					Vector2 origin = new Vector2();
					// The outline is black but keeps the sprite's alpha, so it fades together with
					// the text.
					Color blackColor = new Color(Color.Black, mColor.GetAlphaAsByte());

					// The outline draws the text four times in black at diagonal one-pixel offsets
					// before the coloured pass, so the coloured copy ends up on top.
					if( mBorder )
					{
						mBatch.DrawString(mFont, mText, pos + Vector2.One, blackColor, 0.0f, origin, scale, SpriteEffects.None, 0.0f);
						mBatch.DrawString(mFont, mText, pos - Vector2.One, blackColor, 0.0f, origin, scale, SpriteEffects.None, 0.0f);
						mBatch.DrawString(mFont, mText, pos + new Vector2(1, -1), blackColor, 0.0f, origin, scale, SpriteEffects.None, 0.0f);
						mBatch.DrawString(mFont, mText, pos + new Vector2(-1, 1), blackColor, 0.0f, origin, scale, SpriteEffects.None, 0.0f);
					}

					mBatch.DrawString(mFont, mText, pos, mColor.ToXnaColor(), 0.0f, origin, scale, SpriteEffects.None, 0.0f);
				}
			}
		}

		internal override bool WithinViewDistance()
		{
			return true;
		}

		public void SetColor(TColor color)
		{
			mColor = color;
		}

		public TColor GetColor()
		{
			return mColor;
		}

		public void SetSourceWidth(int width)
		{
			mSourceWidth = width;
		}

		public void SetSourceHeight(int height)
		{
			mSourceHeight = height;
		}

		public void SetFlipHorizontal(bool flip)
		{
			mFlipHorizontal = flip;
		}

		public void Enable(bool enabled)
		{
			mEnabled = enabled;
		}

		public void SetBorder(bool border)
		{
			mBorder = border;
		}

		public void SetText(string text)
		{
			mText = text;
			CalcTextOffset();
		}

		/// <summary>
		/// Changing the destination size re-centres the text; for texture sprites CalcTextOffset
		/// does nothing because the font is null.
		/// </summary>
		public void SetDestWidth(int width)
		{
			mDestWidth = width;
			CalcTextOffset();
		}

		public void SetDestHeight(int height)
		{
			mDestHeight = height;
			CalcTextOffset();
		}

		/// <summary>
		/// Loads by name through the engine; the internal overload below takes a texture that is
		/// already loaded.
		/// </summary>
		public void SetTexture(string textureName)
		{
			mTexture = CEngine.LoadTexture(textureName);
		}

		internal void SetTexture(Texture2D tex)
		{
			mTexture = tex;
		}

		/// <summary>
		/// Returns 0 for text sprites, which have no texture.
		/// </summary>
		public int GetTextureWidth()
		{
			if( mTexture == null )
			{
				return 0;
			}
			return mTexture.Width;
		}

		public int GetTextureHeight()
		{
			if( mTexture == null )
			{
				return 0;
			}
			return mTexture.Height;
		}

		/// <summary>
		/// Runs only for centred text with both text and font set; otherwise the previous offset
		/// stays. Example: text measuring 80x20 at scale 1.5 becomes 120x30, and with a destination
		/// of 201x50 the offset is (40, 10), since the integer division drops the half pixel.
		/// </summary>
		private void CalcTextOffset()
		{
			if( mText != null && mFont != null && mCenterText )
			{
				Vector2 sizeVec = mFont.MeasureString(mText);
				sizeVec.X = sizeVec.X * CWindowManager.GetScaleX();
				sizeVec.Y = sizeVec.Y * CWindowManager.GetScaleY();
				mTextOffset.X = (mDestWidth - (int)sizeVec.X) / 2;
				mTextOffset.Y = (mDestHeight - (int)sizeVec.Y) / 2;
			}
		}

	} // Framework.Gfx.CSprite
} // Framework.Gfx
