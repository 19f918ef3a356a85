/*
 * Builds a tree of GUI windows from an XML file by walking every "Window" element and turning each
 * one into a window object according to its Type attribute. The first element that yields a window
 * becomes the root returned by GetLoadedWindow, and later windows are added as its children. Two
 * exceptions: spinners attach to a named button under the root, and dialogs replace the root. A
 * shared render order counter goes up after each element, so later elements draw above earlier
 * ones, unless a plain or custom window resets it from its RenderOrder attribute. Read must run
 * before GetLoadedWindow, and the base class closes the reader after one pass.
 */
using System;
using Framework;
using Framework.Gfx;
using Microsoft.Xna.Framework;

namespace Framework.Gui
{
	//-------------------------------------------------------------
	//!
	//!  Class for loading windows from a xml file.
	//!
	internal class CWindowLoader : CXmlFile
	{
		//-------------------------------------------------------------
		//!  Constructor
		//!  \param fileName The name of the gui conf file to parse
		//!  \param creator The table of callbacks for custom windows
		//!  \param scene The scene where the windows lie
		//!
		internal CWindowLoader( string fileName, CWindowCreator creator, CScene scene) : base (fileName)
		{
			// Starts null so the first window parsed becomes the root; every parse method checks
			// it to choose between root and child.
			mParent = null;
			mCreator = creator;
			mScene = scene;
			mRenderOrder = 0;
		}

		//-------------------------------------------------------------
		//!  Start reading the xml file.
		//!
		internal void Read()
		{
			// The base Read matches element names ignoring case and calls OnReadNode once for each
			// matching element.
			Read("Window");
		}

		//-------------------------------------------------------------
		//!  Get the generated window.
		//!  \returns The window loaded by the Read method
		//!
		internal CWindow GetLoadedWindow()
		{
			return mParent;
		}

		//-------------------------------------------------------------
		//!  Reimplemented from CXmlFile to parse a window node
		//!
		protected override void OnReadNode()
		{
			// A missing or empty Type means a plain window. The names below are compared ignoring
			// case, and any other name is looked up in the creator table.
			string windowType = GetStringAttrib("Type");

			if (string.IsNullOrEmpty(windowType))
			{
				OnReadWindowNode();
			}
			else if (string.Compare(windowType, "Button", true)==0)
			{
				OnReadButtonNode();
			}
			else if (string.Compare(windowType, "Label", true)==0)
			{
				OnReadLabelNode();
			}
			else if (string.Compare(windowType, "Spinner", true)==0)
			{
				OnReadSpinnerNode();
			}
			else if (string.Compare(windowType, "ProgressBar", true)==0)
			{
				OnReadProgressBarNode();
			}
			else if (string.Compare(windowType, "Dialog", true)==0)
			{
				OnReadDialogNode();
			}
			else
			{
				// An unknown type with no registered callback adds no window but still advances
				// the render order below.
				OnReadCustomWindowNode( windowType );
			}

			// Runs for every element, including skipped ones; e.g. a root with RenderOrder 5
			// followed by a button gives the button order 6.
			++mRenderOrder;
		}

		//-------------------------------------------------------------
		//!  Parse a window node
		//!
		void OnReadWindowNode()
		{
			Rectangle rc = new Rectangle();
			
			string windowName = GetStringAttrib("Name");

			rc.X = GetIntAttrib("X");
			rc.Y = GetIntAttrib("Y");
			rc.Width = GetIntAttrib("Width");
			rc.Height = GetIntAttrib("Height");

			string backgroundName = GetStringAttrib("BackgroundTexture");

			bool closeOnAccept = GetBoolAttrib("CloseOnAccept", false);
			bool closeOnCancel = GetBoolAttrib("CloseOnCancel", false);

			// Overwrites the shared counter, so the elements after this one continue numbering
			// from this value.
			mRenderOrder = GetIntAttrib("RenderOrder");

			CWindow newWindow = new CWindow( windowName, rc, mScene, mRenderOrder, true);
			newWindow.SetBackground( backgroundName );
			newWindow.SetCloseOnAccept( closeOnAccept );
			newWindow.SetCloseOnCancel( closeOnCancel );

			// Root-or-child choice shared by plain, button, label, progress bar and custom
			// windows.
			if (mParent == null)
			{
				mParent = newWindow;
			}
			else
			{
				mParent.AddChild( newWindow );
			}
		}

		//-------------------------------------------------------------
		//!  Parse a button node
		//!
		void OnReadButtonNode()
		{
			CButton.TParams param = new CButton.TParams();

			param.mWindowName = GetStringAttrib("Name");

			param.mRect.X = GetIntAttrib("X");
			param.mRect.Y = GetIntAttrib("Y");
			param.mRect.Width = GetIntAttrib("Width");
			param.mRect.Height = GetIntAttrib("Height");

			param.mBackgroundTextureName = GetStringAttrib("BackgroundTexture");
			param.mSelectedBackgroundTextureName = GetStringAttrib("SelectedBackgroundTexture");

			param.mFontName = GetStringAttrib("Font");
			param.mTextLabel = GetStringAttrib("Text");
			// Buttons centre their text by default, while labels below default to uncentred text.
			param.mCenterText = GetBoolAttrib("CenterText", true);

			param.mScene = mScene;
			param.mRenderOrder = mRenderOrder;

			// Colors are written as 0–255 integers separated by commas and are scaled to 0–1;
			// fewer than three parts gives black.
			param.mColor = GetColorAttrib("Color");
			param.mSelectedColor = GetColorAttrib("SelectedColor");

			CButton newButton = new CButton( param );
			if (mParent == null)
			{
				mParent = newButton;
			}
			else
			{
				mParent.AddChild( newButton );
			}
		}

		//-------------------------------------------------------------
		//!  Parse a label node
		//!
		void OnReadLabelNode()
		{
			CLabel.TParams param = new CLabel.TParams();

			param.mWindowName = GetStringAttrib("Name");

			param.mRect.X = GetIntAttrib("X");
			param.mRect.Y = GetIntAttrib("Y");
			param.mRect.Width = GetIntAttrib("Width");
			param.mRect.Height = GetIntAttrib("Height");

			param.mBackgroundTextureName = GetStringAttrib("BackgroundTexture");

			param.mFontName = GetStringAttrib("Font");
			param.mTextLabel = GetStringAttrib("Text");
			param.mCenterText = GetBoolAttrib("CenterText", false);
			param.mBorder = GetBoolAttrib("Border", false);

			param.mColor = GetColorAttrib("Color");

			param.mScene = mScene;
			param.mRenderOrder = mRenderOrder;

			CLabel newLabel = new CLabel( param );
			if (mParent == null)
			{
				mParent = newLabel;
			}
			else
			{
				mParent.AddChild( newLabel );
			}
		}

		//-------------------------------------------------------------
		//!  Try to parse an unknown node type
		//!  \param windowType The type of window
		//!
		void OnReadCustomWindowNode(string windowType)
		{
			// The raw Type string is the key, so it must match the key given to AddCallback, case
			// included.
			CWindowCreator.CreationCallback callback = mCreator.GetCallback( windowType );
			
			if ( callback != null)
			{
				Rectangle rc = new Rectangle();
				
				string windowName = GetStringAttrib("Name");

				rc.X = GetIntAttrib("X");
				rc.Y = GetIntAttrib("Y");
				rc.Width = GetIntAttrib("Width");
				rc.Height = GetIntAttrib("Height");

				string backgroundName = GetStringAttrib("BackgroundTexture");

				bool closeOnAccept = GetBoolAttrib("CloseOnAccept", false);
				bool closeOnCancel = GetBoolAttrib("CloseOnCancel", false);

				// Like plain windows, custom windows reset the shared render order from their own
				// attribute.
				mRenderOrder = GetIntAttrib("RenderOrder");

				CWindow newWindow = callback( windowName, rc, mRenderOrder);
				// A callback may return null, in which case nothing is configured or attached.
				if (newWindow != null)
				{
					newWindow.SetBackground( backgroundName );
					newWindow.SetCloseOnAccept( closeOnAccept );
					newWindow.SetCloseOnCancel( closeOnCancel );

					if (mParent == null)
					{
						mParent = newWindow;
					}
					else
					{
						mParent.AddChild( newWindow );
					}
				}
			}
		}
		//-------------------------------------------------------------
		//!  Parse a spinner node
		//!
		void OnReadSpinnerNode()
		{
			CSpinner.TParams param = new CSpinner.TParams();

			param.mWindowName = GetStringAttrib("Name");

			// A spinner's position comes from the button named here, not from X and Y attributes.
			string parentName = GetStringAttrib("ParentButton");

			// The position of the spinner is on the right of his parent
			param.mRect.X = 0;
			param.mRect.Y = 0;
			param.mRect.Width = GetIntAttrib("Width");
			param.mRect.Height = GetIntAttrib("Height");

			// With no root yet, or no child of that name that is a button, the spinner stays at
			// 0,0 and is never attached anywhere.
			CButton parent = mParent == null ? null : mParent.GetChild(parentName) as CButton;
			CSpinner newSpinner;
			if (parent != null)
			{
				// One pixel right of the button and aligned to its top; e.g. a button at X 100
				// with Width 200 has Right 300, so the spinner gets X 301.
				param.mRect.X = parent.GetParams().mRect.Right+1;
				param.mRect.Y = parent.GetParams().mRect.Top;
			}

			param.mBackgroundTextureName = GetStringAttrib("BackgroundTexture");

			param.mFontName = GetStringAttrib("Font");
			param.mTextLabels = GetStringListAttrib("Texts");

			param.mScene = mScene;

			param.mDefaultValue = GetIntAttrib("DefaultValue");

			param.mRenderOrder = mRenderOrder;

			if (parent != null)
			{
				// The text color is copied from the parent button; without one it stays the
				// default TColor.
				param.mColor = parent.GetParams().mColor;
			}

			// Only the size is scaled here; the position is taken from the button's stored
			// rectangle as it stands.
			CWindowManager.ScaleWindowSize( ref param.mRect );
			newSpinner = new CSpinner( param );

			if (parent != null)
			{
				parent.AddChild( newSpinner );
			}
		}

		//-------------------------------------------------------------
		//!  Parse a progress bar node
		//!
		void OnReadProgressBarNode()
		{
			CProgressBar.TParams param = new CProgressBar.TParams();

			param.mWindowName = GetStringAttrib("Name");

			param.mRect.X = GetIntAttrib("X");
			param.mRect.Y = GetIntAttrib("Y");
			param.mRect.Width = GetIntAttrib("Width");
			param.mRect.Height = GetIntAttrib("Height");

			param.mEmptyTexture = GetStringAttrib("EmptyTexture");
			param.mFullTexture = GetStringAttrib("FullTexture");
			// Defaults to horizontal; any present value other than "true" or "yes" makes it
			// vertical.
			param.mHorizontal = GetBoolAttrib("Horizontal",true);

			param.mScene = mScene;
			param.mRenderOrder = mRenderOrder;

			CProgressBar newBar = new CProgressBar( param );
			if (mParent == null)
			{
				mParent = newBar;
			}
			else
			{
				mParent.AddChild( newBar );
			}
		}

		//-------------------------------------------------------------
		//!  Parse an dialog node
		//!
		void OnReadDialogNode()
		{
			// Dialogs use render order 0 and read no position or size attributes, only their name,
			// message and three answers.
			CDialog dialog = new CDialog( 
				new CDialog.TParams(){mWindowName = GetStringAttrib("Name"), mScene = mScene, mRenderOrder = 0,
				mMessage = GetStringAttrib("Message"), mAnswer1 = GetStringAttrib("Answer1"),
				mAnswer2 = GetStringAttrib("Answer2"), mAnswer3 = GetStringAttrib("Answer3")});

			// A dialog always becomes the root, replacing any window read before it.
			mParent = dialog;
		}

		/// <summary>
		/// Root of the loaded tree; null until the first window is created.
		/// </summary>
		CWindow mParent;
		CWindowCreator mCreator;
		CScene mScene;
		/// <summary>
		/// Shared between the parse methods and advanced after every element by OnReadNode.
		/// </summary>
		int mRenderOrder;
	};
}
