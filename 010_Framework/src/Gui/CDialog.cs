using Microsoft.Xna.Framework;

using Framework;
using Framework.Gfx;

namespace Framework.Gui
{
	//-------------------------------------------------------------
	//!
	//!  Modal question: a message and up to three answers, drawn in
	//!  the middle of the screen above the other windows. Accept
	//!  picks the focused answer, cancel picks the last one; either
	//!  closes the dialog and reports the answer to the result
	//!  callback.
	//!
	public class CDialog : CWindow
	{
		//-------------------------------------------------------------
		//!  Struct for parametrize a dialog.
		//!
		public struct TParams
		{
			public string mWindowName;
			public CScene mScene;
			public int mRenderOrder;
			public string mMessage;
			public string mAnswer1;
			public string mAnswer2;
			public string mAnswer3;
		};

		//-------------------------------------------------------------
		//!  The answers, in order. The first one is the positive answer
		//!  and the second the negative one.
		//!
		public enum EResult
		{
			RESULT1,
			RESULT2,
			RESULT3,
			OK = RESULT1,
			RESULT_OK = RESULT1,
			CANCEL = RESULT2,
		}

		public delegate void ResultCallback( EResult result );

		//-------------------------------------------------------------
		//!  Constructor. Builds the message label and one button per
		//!  given answer.
		//!
		public CDialog( TParams param )
			: base( param.mWindowName, new Rectangle( 0, 0, kLayoutWidth, kLayoutHeight ), param.mScene, param.mRenderOrder + kRenderOrder, true )
		{
			mCallback = null;
			mLastResult = EResult.RESULT1;
			int renderOrder = param.mRenderOrder + kRenderOrder;

			CLabel.TParams label = new CLabel.TParams();
			label.mWindowName = "Message";
			label.mRect = new Rectangle( 140, kMessageY, kLayoutWidth - 280, kLineHeight * 2 );
			label.mFontName = kFontName;
			label.mTextLabel = param.mMessage;
			label.mCenterText = true;
			label.mBorder = true;
			label.mColor = new TColor( 1.0f );
			label.mScene = param.mScene;
			label.mRenderOrder = renderOrder;
			AddChild( new CLabel( label ) );

			string[] answers = { param.mAnswer1, param.mAnswer2, param.mAnswer3 };
			int line = 0;
			for (int i = 0; i < answers.Length; i++)
			{
				if (!string.IsNullOrEmpty( answers[i] ))
				{
					CButton.TParams button = new CButton.TParams();
					button.mWindowName = "Answer" + (i + 1);
					button.mRect = new Rectangle( 440, kMessageY + kLineHeight * (3 + line), 400, kLineHeight );
					button.mFontName = kFontName;
					button.mTextLabel = answers[i];
					button.mCenterText = true;
					button.mColor = new TColor( 0.7f );
					button.mSelectedColor = new TColor( 1.0f, 1.0f, 0.0f );
					button.mScene = param.mScene;
					button.mRenderOrder = renderOrder;
					CButton answer = new CButton( button );
					EResult result = (EResult)i;
					answer.SetAcceptCallback( delegate() { Answer( result ); } );
					AddChild( answer );
					mLastResult = result;
					line++;
				}
			}
		}

		public void SetResultCallback( ResultCallback cb )
		{
			mCallback = cb;
		}

		//-------------------------------------------------------------
		//!  Cancel answers with the last answer (e.g. "No").
		//!
		public override void OnCancel()
		{
			Answer( mLastResult );
		}

		private void Answer( EResult result )
		{
			CloseThis();
			if (mCallback != null)
			{
				mCallback( result );
			}
		}

		const int kLayoutWidth = 1280;
		const int kLayoutHeight = 720;
		const int kMessageY = 240;
		const int kLineHeight = 40;
		const int kRenderOrder = 1000;
		const string kFontName = "fonts\\debugfont";

		ResultCallback mCallback;
		EResult mLastResult;
	};
}
