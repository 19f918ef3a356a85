/*
 * Forms a GUI tree in which each window holds named children, focus tracking among them,
 * callbacks, and an optional background sprite that is created in its scene on Open and destroyed
 * on Close. Open and Close recurse through the children, and Update descends only into open,
 * visible children before running OnUpdate. Accept and cancel may first ask the window manager to
 * close this window, then forward to the focused child, then fire this window's callback. Up and
 * down selection moves focus among children in dictionary enumeration order, and subclasses hook
 * the virtual On methods.
 */
using Microsoft.Xna.Framework;

using Framework.Input;
using Framework.Gfx;

namespace Framework.Gui
{
	public class CWindow
	{
		#region Constructors and Destructors

		/// <summary>
		/// When scale is true, the window manager adjusts the rectangle in place before it is used
		/// for the sprite.
		/// </summary>
		public					CWindow(string name, Rectangle rect, CScene scene, int renderOrder, bool scale)
		{
			mName					= name;
			mState					= EState.CLOSED;
			mChildren				= new CDictionary<string, CWindow>();
			mRect					= rect;
			mBackgroundSprite		= null;
			mBackgroundTextureName	= null;
			mCanGetFocus			= false;
			mHidden					= false;
			mFocusIndex				= 0;
			mFocusWindow			= null;
			mCloseOnAccept			= false;
			mCloseOnCancel			= false;
			mAcceptCallback			= null;
			mCancelCallback			= null;
			mCloseCallback			= null;
			mGainFocusCallback		= null;
			mLoseFocusCallback		= null;
			mScene					= scene;
			mRenderOrder			= renderOrder;

			if (scale)
			{
				CWindowManager.ScaleWindow(ref mRect);
			}
		}

		#endregion
		
		#region Accessors

		public string	GetName()			{ return mName; }
		public EState	GetState()			{ return mState; }
		protected CScene GetScene()			{ return mScene; }

		public int		GetX()				{ return mRect.X; }
		public int		GetY()				{ return mRect.Y; }
		public int		GetWidth()			{ return mRect.Width; }
		public int		GetHeight()			{ return mRect.Height; }

		#endregion

		#region Methods

		public void AddChild(CWindow child)
		{
			mChildren.Add(child.GetName(), child);
		}

		public CWindow GetChild(string name)
		{
			CWindow val = null;
			mChildren.Get(name, out val);
			return val;
		}

		/// <summary>
		/// Enumerate runs before the index test, so the loop stops holding the child at index. For
		/// index 2, the loop enumerates child 0, child 1 and child 2, then stops because 2 &lt; 2
		/// is false. It restarts the shared enumeration, so it cannot be used inside another walk
		/// of mChildren.
		/// </summary>
		private CWindow GetChildAt(int index)
		{
			mChildren.BeginEnumeration();
			CWindow val = null;
			for (int i = 0; mChildren.Enumerate(ref val) && i < index; i++)
			{
			}
			return val;
		}

		/// <summary>
		/// The name is kept for the next Open; the sprite is retextured now only if it already
		/// exists, which means the window is open.
		/// </summary>
		public void SetBackground(string textureName)
		{
			mBackgroundTextureName = textureName;
			if (mBackgroundSprite != null && !string.IsNullOrEmpty(textureName))
			{
				mBackgroundSprite.SetTexture(textureName);
			}
		}

		/// <summary>
		/// Has an effect only while a background sprite exists, i.e. after an Open that had a
		/// texture name set.
		/// </summary>
		public void SetBackgroundFromRenderTarget(CScene scene)
		{
			if (scene != null && mBackgroundSprite != null)
			{
				Microsoft.Xna.Framework.Graphics.Texture2D texture = scene.GetRenderTarget();
				if (texture != null)
				{
					mBackgroundSprite.SetTexture(texture);
				}
			}
		}

		/// <summary>
		/// Changes only this window's flag and sprite; children keep their own hidden state.
		/// </summary>
		public virtual void Hide(bool hide)
		{
			mHidden = hide;
			if (mBackgroundSprite != null)
			{
				mBackgroundSprite.Enable(!hide);
			}
		}

		public void HideChild(string childName, bool hide)
		{
			CWindow child = GetChild(childName);
			if (child != null)
			{
				child.Hide(hide);
			}
		}

		public bool IsHidden()
		{
			return mHidden;
		}

		public void SetCanGetFocus(bool can)
		{
			mCanGetFocus = can;
		}

		/// <summary>
		/// A hidden window can never take focus, even when focus is enabled for it.
		/// </summary>
		public bool CanGetFocus()
		{
			return mCanGetFocus && !mHidden;
		}

		internal void SetCloseOnAccept(bool close)
		{
			mCloseOnAccept = close;
		}

		internal void SetCloseOnCancel(bool close)
		{
			mCloseOnCancel = close;
		}

		public void SetAcceptCallback(Callback cb)
		{
			mAcceptCallback = cb;
		}

		public void SetCancelCallback(Callback cb)
		{
			mCancelCallback = cb;
		}

		public void SetCloseCallback(Callback cb)
		{
			mCloseCallback = cb;
		}

		public void SetGainFocusCallback(Callback cb)
		{
			mGainFocusCallback = cb;
		}

		public void SetLoseFocusCallback(Callback cb)
		{
			mLoseFocusCallback = cb;
		}

		public void SetAcceptCallback(string childName, Callback cb)
		{
			CWindow child = GetChild(childName);
			if (child != null)
			{
				child.SetAcceptCallback(cb);
			}
		}

		public void SetCancelCallback(string childName, Callback cb)
		{
			CWindow child = GetChild(childName);
			if (child != null)
			{
				child.SetCancelCallback(cb);
			}
		}

		public void SetCloseCallback(string childName, Callback cb)
		{
			CWindow child = GetChild(childName);
			if (child != null)
			{
				child.SetCloseCallback(cb);
			}
		}

		public void SetGainFocusCallback(string childName, Callback cb)
		{
			CWindow child = GetChild(childName);
			if (child != null)
			{
				child.SetGainFocusCallback(cb);
			}
		}

		public void SetLoseFocusCallback(string childName, Callback cb)
		{
			CWindow child = GetChild(childName);
			if (child != null)
			{
				child.SetLoseFocusCallback(cb);
			}
		}

		/// <summary>
		/// Children update before this window's own OnUpdate. This window's own state is not
		/// checked here.
		/// </summary>
		internal void Update(TTime elapsed)
		{
			mChildren.BeginEnumeration();
			CWindow child = null;
			while (mChildren.Enumerate(ref child))
			{
				if (child.GetState() == CWindow.EState.OPEN && !child.IsHidden())
				{
					child.Update(elapsed);
				}
			}

			OnUpdate(elapsed);
		}

		/// <summary>
		/// Sets the state to OPEN and unhides before OnOpen, so the hook sees an open, visible
		/// window. Hidden children are not opened. Focus goes to the first focusable child in
		/// enumeration order, and mFocusIndex counts the children passed before it so that it
		/// matches GetChildAt. Example: A not focusable, B hidden, C focusable gives index 2 with
		/// focus on C. With no focusable child, the index ends at the child count.
		/// </summary>
		internal void Open()
		{
			if (!string.IsNullOrEmpty(mBackgroundTextureName))
			{
				mBackgroundSprite = mScene.CreateSprite(mBackgroundTextureName, null);
				mBackgroundSprite.SetPosition(mRect.X, mRect.Y, 0);
				mBackgroundSprite.SetDestWidth(mRect.Width);
				mBackgroundSprite.SetDestHeight(mRect.Height);
				mBackgroundSprite.SetRenderOrder(mRenderOrder);
			}

			mState	= EState.OPEN;
			Hide(false);
			OnOpen();

			mChildren.BeginEnumeration();
			CWindow child	= null;
			mFocusIndex		= 0;
			mFocusWindow	= null;
			while (mChildren.Enumerate(ref child))
			{
				if (!child.IsHidden())
				{
					child.Open();
				}
				if (mFocusWindow == null)
				{
					if (child.CanGetFocus())
					{
						child.OnGainFocus();
						mFocusWindow = child;
					}
					else
					{
						mFocusIndex++;
					}
				}
			}
		}

		/// <summary>
		/// Open children close first, then OnClose runs, the state becomes CLOSED and the sprite is
		/// destroyed. The close callback fires last.
		/// </summary>
		internal void Close()
		{
			mChildren.BeginEnumeration();
			CWindow child = null;
			while (mChildren.Enumerate(ref child))
			{
				if (child.GetState() == CWindow.EState.OPEN)
				{
					child.Close();
				}
			}

			OnClose();
			mState = EState.CLOSED;
			if (mBackgroundSprite != null)
			{
				mScene.DestroySprite(ref mBackgroundSprite);
			}

			if (mCloseCallback != null)
			{
				mCloseCallback();
			}
		}

		/// <summary>
		/// Closes through the window manager by name rather than calling Close directly.
		/// </summary>
		protected void CloseThis()
		{
			CWindowManager.CloseWindow(GetName());
		}

		protected virtual void OnOpen()
		{
		}

		/// <summary>
		/// The base version clears the hidden flag, so an override that skips it keeps that flag
		/// across the close.
		/// </summary>
		protected virtual void OnClose()
		{
			mHidden = false;
		}

		protected virtual void OnUpdate(TTime elapsed)
		{
		}

		protected virtual void OnGainFocus()
		{
			if (mGainFocusCallback != null)
			{
				mGainFocusCallback();
			}
		}

		protected virtual void OnLoseFocus()
		{
			if (mLoseFocusCallback != null)
			{
				mLoseFocusCallback();
			}
		}

		/// <summary>
		/// The close request comes first, then the focused child's OnAccept, which recurses down
		/// its own focus chain, and finally this window's callback.
		/// </summary>
		public virtual void OnAccept()
		{
			if (mCloseOnAccept)
			{
				CloseThis();
			}
			if (mFocusWindow != null)
			{
				mFocusWindow.OnAccept();
			}
			if (mAcceptCallback != null)
			{
				mAcceptCallback();
			}
		}

		public virtual void OnCancel()
		{
			if (mCloseOnCancel)
			{
				CloseThis();
			}
			if (mFocusWindow != null)
			{
				mFocusWindow.OnCancel();
			}
			if (mCancelCallback != null)
			{
				mCancelCallback();
			}
		}

		public virtual void OnButtonPressed(TAction action)
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnGamepadDisconnected()
		{
		}

		/// <summary>
		/// Steps backwards with wrap-around, trying at most count − 1 other children, and moves
		/// focus to the first focusable one. Example: with 4 children and focus at 0, it tries 3,
		/// then 2, then 1. Focus stays put when none qualifies.
		/// </summary>
		public virtual void OnSelectUp()
		{
			if (mFocusWindow != null)
			{
				int numChildren = mChildren.Size();
				int index		= mFocusIndex;
				bool done		= false;
				for (int i = 0; i < numChildren - 1 && !done; i++)
				{
					index = (index + numChildren - 1) % numChildren;
					CWindow child = GetChildAt(index);
					if (child.CanGetFocus())
					{
						mFocusWindow.OnLoseFocus();
						mFocusIndex		= index;
						mFocusWindow	= child;
						child.OnGainFocus();
						done = true;
					}
				}
			}
		}

		/// <summary>
		/// Same search forwards. With 4 children and focus at 3, it tries 0, then 1, then 2.
		/// </summary>
		public virtual void OnSelectDown()
		{
			if (mFocusWindow != null)
			{
				int numChildren = mChildren.Size();
				int index		= mFocusIndex;
				bool done		= false;
				for (int i = 0; i < numChildren - 1 && !done; i++)
				{
					index = (index + 1) % numChildren;
					CWindow child = GetChildAt(index);
					if (child.CanGetFocus())
					{
						mFocusWindow.OnLoseFocus();
						mFocusIndex		= index;
						mFocusWindow	= child;
						child.OnGainFocus();
						done = true;
					}
				}
			}
		}

		public virtual void OnSelectLeft()
		{
			if (mFocusWindow != null)
			{
				mFocusWindow.OnSelectLeft();
			}
		}

		public virtual void OnSelectRight()
		{
			if (mFocusWindow != null)
			{
				mFocusWindow.OnSelectRight();
			}
		}

		public virtual void OnRightStickMoveLeft(float amount)
		{
			if (mFocusWindow != null)
			{
				mFocusWindow.OnRightStickMoveLeft(amount);
			}
		}

		public virtual void OnRightStickMoveRight(float amount)
		{
			if (mFocusWindow != null)
			{
				mFocusWindow.OnRightStickMoveRight(amount);
			}
		}

		/// <summary>
		/// When the focused child can no longer take focus, for example because it was hidden,
		/// focus moves to the previous focusable child. If there is none, focus stays where it was.
		/// </summary>
		protected void RestoreFocus()
		{
			if (mFocusWindow != null && !mFocusWindow.CanGetFocus())
			{
				OnSelectUp();
			}
		}

		/// <summary>
		/// Clears focus and hands it to the lowest-index focusable child. With none, focus is null
		/// and the index is 0.
		/// </summary>
		protected void ResetFocus()
		{
			if (mFocusWindow != null)
			{
				mFocusWindow.OnLoseFocus();
			}
			mFocusWindow	= null;
			mFocusIndex		= 0;

			int numChildren = mChildren.Size();
			bool done		= false;
			for (int i = 0; i < numChildren && !done; i++)
			{
				CWindow child = GetChildAt(i);
				if (child.CanGetFocus())
				{
					mFocusIndex		= i;
					mFocusWindow	= child;
					done			= true;
					child.OnGainFocus();
				}
			}
		}

		/// <summary>
		/// Looks two levels down and returns null when either child is missing or the inner one is
		/// not a CSpinner.
		/// </summary>
		protected CSpinner GetSpinner(string buttonName, string spinnerName)
		{
			CSpinner ret	= null;
			CWindow button	= GetChild(buttonName);
			if (button != null)
			{
				ret = button.GetChild(spinnerName) as CSpinner;
			}
			return ret;
		}

		#endregion
		
		#region Delegates and Enumerations

		public enum EState
		{
			OPEN,
			CLOSED
		}

		public delegate void Callback();

		#endregion
		
		#region Attributes

		private string					mName;
		private EState					mState;

		private CDictionary<string,CWindow> mChildren;

		private Rectangle				mRect;
		/// <summary>
		/// Exists only between an Open that had a texture name and the matching Close.
		/// </summary>
		private CSprite					mBackgroundSprite;
		private string					mBackgroundTextureName;
		private bool					mCanGetFocus;
		private bool					mHidden;
		/// <summary>
		/// Position of the focused child in enumeration order, read back through GetChildAt.
		/// </summary>
		private int						mFocusIndex;
		/// <summary>
		/// Null when no child has focus, which makes the selection and stick handlers do nothing.
		/// </summary>
		private CWindow					mFocusWindow;

		/// <summary>
		/// When set, OnAccept or OnCancel asks the window manager to close this window by name.
		/// </summary>
		private bool					mCloseOnAccept;
		private bool					mCloseOnCancel;

		private Callback				mAcceptCallback;
		private Callback				mCancelCallback;
		private Callback				mCloseCallback;
		private Callback				mGainFocusCallback;
		private Callback				mLoseFocusCallback;

		private CScene					mScene;
		private int						mRenderOrder;
		
		#endregion
	}
}
