using System;
using Framework.Gfx;
using Microsoft.Xna.Framework;

namespace Framework.Gui
{
	//-------------------------------------------------------------
	//!  Derived class for representing a label of text (not editable).
	//!
	//!  
	public class CLabel : CWindow
	{
		//-------------------------------------------------------------
		//!
		//!  Struct for parametrize a label.
		//!
		public struct TParams
		{
			//!  The name of the window
			public string mWindowName;

			//!  The rectangle representing the window in gui coords
			public Rectangle mRect;

			//!  The name of the texture to load as background
			public string mBackgroundTextureName;

			//!  The name of the font to load
			public string mFontName;

			//!  The string with the text of the button
			public string mTextLabel;

			//!  True if text need to be center
			public bool mCenterText;

			//!  True if text is with border
			public bool mBorder;

			//!  The color of the background
			public TColor mColor;

			//!	 The scene where the window lies
			public CScene mScene;
			
			//!	 The rendering order of the window
			public int mRenderOrder;
		};

		//-------------------------------------------------------------
		//!  Constructor
		//!  \params param An instance of TParams to the constructor with most parameters
		//!
		public CLabel( TParams param) : base ( param.mWindowName, param.mRect, param.mScene,  param.mRenderOrder, true)
		{
			mParams = param;
			mTextSprite = null;

			// Scales the stored rect to screen size; the base window got the unscaled rect.
			CWindowManager.ScaleWindow( ref mParams.mRect );

			SetBackground( mParams.mBackgroundTextureName );

			// Labels are never focusable, so menu navigation skips them.
			SetCanGetFocus( false );

			if (mParams.mTextLabel != null && mParams.mTextLabel.Contains("\\n"))
			{
				// Turns the two-character sequence backslash-n from the XML into a real newline.
				mParams.mTextLabel = mParams.mTextLabel.Replace( "\\n", "\n" );
			}
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CWindow to create the text sprite to appear in label
		//!
		protected override void OnOpen()
		{
			// create text sprite
			mTextSprite = GetScene().CreateTextSprite(mParams.mFontName,mParams.mTextLabel,mParams.mCenterText);
			// The sprite is created on open and destroyed on close, so it is null while the label
			// is closed.
			mTextSprite.SetPosition( mParams.mRect.X, mParams.mRect.Y, 0);
			mTextSprite.SetDestWidth( mParams.mRect.Width );
			mTextSprite.SetDestHeight( mParams.mRect.Height );
			// Drawn one step above the label so the text sits over its background.
			mTextSprite.SetRenderOrder( mParams.mRenderOrder+1 );
			mTextSprite.SetColor( mParams.mColor );
			mTextSprite.SetBorder( mParams.mBorder );
	
			SetBackground( mParams.mBackgroundTextureName );
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CWindow to delete the text sprite
		//!
		protected override void OnClose()
		{ 
			// The base close runs first, then the text sprite is released.
			base.OnClose();
			if (mTextSprite != null)
			{
				GetScene().DestroySprite( ref mTextSprite );
			}
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CWindow to do nothing
		//!  \param elapsed The time elapsed since last frame
		//!
		//!
		protected override void OnUpdate( TTime elapsed )
		{
		}

		//-------------------------------------------------------------
		//!  Get the text associated with the label
		//!  \returns A string with the text
		//!
		public string GetText()
		{
			return mParams.mTextLabel;
		}

		//-------------------------------------------------------------
		//!  Change the text associated with the label
		//!  \param text The new string
		//!
		public void ChangeText( string text )
		{
			// The text is stored even when closed so the next OnOpen shows it.
			mParams.mTextLabel = text;
			if (mTextSprite != null)
			{
				mTextSprite.SetText( text );
			}
		}

		//-------------------------------------------------------------
		//!  Get the color of the background
		//!  \returns The TColor
		//!
		public TColor GetColor()
		{
			return mParams.mColor;
		}

		//-------------------------------------------------------------
		//!  Set the color of the background
		//!  \param col The new TColor
		//!
		//!
		public void ChangeColor(TColor col)
		{
			mParams.mColor = col;
			if (mTextSprite != null)
			{
				mTextSprite.SetColor( col );
			}
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CWindow to hide the text
		//!  \param hide True to hide, false to show label
		//!
		//!  
		public override void Hide(bool hide)
		{
			base.Hide(hide);

			if (mTextSprite != null)
			{
				// When closed there is no sprite, and the flag is not stored for the next open.
				mTextSprite.Enable(!hide);
			}
		}

		TParams mParams;
		CSprite mTextSprite;
	};
}
