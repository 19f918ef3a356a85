/*
 * Animates three start lights over the race GUI as one fixed timeline. They slide down from above
 * the screen while fading in, turn red one after another with a sound, all turn green, then slide
 * back up while fading out, after which the sprites are destroyed. Start creates the sprites and
 * resets the clock, then Update must be fed each frame's time; the constructor sets every phase
 * length. Only the first light is positioned directly, and the other two follow it one light width
 * apart.
 */
using Microsoft.Xna.Framework;

using Framework;
using Framework.Gfx;
using Framework.Audio;
using Framework.Gui;
using CGfxEngine = Framework.Gfx.CEngine;
using CAudioEngine = Framework.Audio.CEngine;


public class CGridLights
{
	const int kGui_Scene = 3;
	const int kRaceWindow = 190;

	const string mBlackTexture = "textures\\GridLight_black"; 
	const string mGreenTexture = "textures\\GridLight_green"; 
	const string mRedTexture = "textures\\GridLight_red"; 

	CSprite	  mLight1;
	CSprite	  mLight2;
	CSprite	  mLight3;
	int		  mWidth;
	TVector3  mStartPos;
	TVector3  mEndPos;
	TTime	  mScrollTime;
	TTime	  mLightUpTime;
	TTime	  mGreenLightTime;
	TTime	  mCurrentTime;
	/// <summary>
	/// Index of the last red light switched on, or -1 before any; it limits each light's texture
	/// change and sound to once per step.
	/// </summary>
	int		  mLastIndex;

	public CGridLights(TTime scrollTime, TTime lightUpTime, TTime greenLightTime)
	{
		mLight1 = null;
		mLight2 = null;
		mLight3 = null;
		mWidth = 0;
		mStartPos = new TVector3();
		mEndPos = new TVector3();
		mScrollTime = scrollTime;
		mLightUpTime = lightUpTime;
		mGreenLightTime = greenLightTime;
		mCurrentTime.Clear();
		mLastIndex = -1;
	}
	public void Start()
	{
		// Create lights
		int screenWidth = CGfxEngine.GetScreenWidth();
		int screenHeight = CGfxEngine.GetScreenHeight();
		mLight1 = CGfxEngine.GetScene(kGui_Scene).CreateSprite(mBlackTexture, null);
		mLight2 = CGfxEngine.GetScene(kGui_Scene).CreateSprite(mBlackTexture, null);
		mLight3 = CGfxEngine.GetScene(kGui_Scene).CreateSprite(mBlackTexture, null);
		mLight1.SetRenderOrder(kRaceWindow);
		mLight2.SetRenderOrder(kRaceWindow);
		mLight3.SetRenderOrder(kRaceWindow);
		// Width and height are the texture size scaled by the window manager's scale and rounded.
		mWidth = CMathUtils.Round(mLight1.GetTextureWidth() * CWindowManager.GetScaleX());
		int height = CMathUtils.Round(mLight1.GetTextureHeight() * CWindowManager.GetScaleY());
		// Starting X centres the row of three: with a 1280-pixel screen and 100-pixel lights, 640
		// - 150 = 490, so the lights span 490 to 790. Y starts one light height above the top
		// edge, fully off screen.
		mStartPos.mX = screenWidth/2 - mWidth * 1.5f;
		mStartPos.mY = -height;
		mEndPos.mX = mStartPos.mX;
		// Rest height is a tenth of the screen less 40, using integer division: 720 / 10 - 40 =
		// 32.
		mEndPos.mY = screenHeight/10 - 40;

		mLight1.SetPosition(mStartPos);
		mLight1.SetDestWidth(mWidth);
		mLight2.SetDestWidth(mWidth);
		mLight3.SetDestWidth(mWidth);
		mLight1.SetDestHeight(height);
		mLight2.SetDestHeight(height);
		mLight3.SetDestHeight(height);

		AdjustPositions();

		mCurrentTime.Clear();
		mLastIndex = -1;
	}
	public void Stop()
	{
		if(mLight1 != null)
		{
			CGfxEngine.GetScene(kGui_Scene).DestroySprite(ref mLight1);
		}
		if(mLight2 != null)
		{
			CGfxEngine.GetScene(kGui_Scene).DestroySprite(ref mLight2);
		}
		if(mLight3 != null)
		{
			CGfxEngine.GetScene(kGui_Scene).DestroySprite(ref mLight3);
		}
	
	}

	public void Update(TTime elapsed)
	{
		// Does nothing until Start has created the sprites.
		if(mLight1 == null)
		{
			return;
		}

		mCurrentTime += elapsed;
		// Phases run back to back on one clock: scroll in, red lights, green, scroll out. Each is
		// measured by subtracting the earlier phases' lengths, and once all four have passed, Stop
		// destroys the sprites.
		if(mCurrentTime <= mScrollTime)
		{
			// Scroll in
			ScrollIn((float)mCurrentTime.ToMilliseconds()/(float)mScrollTime.ToMilliseconds());
		}
		else		
		{
			TTime time = mCurrentTime - mScrollTime;
			if(time <= mLightUpTime)
			{
				// Lighting up red lights
				SwitchOnRedLights((float)time.ToMilliseconds()/(float)mLightUpTime.ToMilliseconds());
			}
			else
			{
				time -= mLightUpTime;
				if(time <= mGreenLightTime)
				{
					mLight1.SetTexture(mGreenTexture);
					mLight2.SetTexture(mGreenTexture);
					mLight3.SetTexture(mGreenTexture);
				}
				else
				{
					time -= mGreenLightTime;
					if(time <= mScrollTime)
					{
						// Scroll out
						ScrollOut((float)time.ToMilliseconds()/(float)mScrollTime.ToMilliseconds());
					}
					else
					{
						Stop();
					}
				}
			}
		}
	}

	/// <summary>
	/// Places lights 2 and 3 at one and two widths right of light 1, so it must run after every
	/// move of light 1.
	/// </summary>
	void AdjustPositions()
	{
		TVector3 pos = mLight1.GetPosition();
		pos.mX += mWidth;
		mLight2.SetPosition(pos);
		pos.mX += mWidth;
		mLight3.SetPosition(pos);
	}

	void ScrollIn(float alpha)
	{
		TVector3 pos = mStartPos.Lerp(mEndPos, alpha);
		TColor col = new TColor(1,1,1,alpha);
		mLight1.SetPosition(pos);
		mLight1.SetColor(col);
		mLight2.SetColor(col);
		mLight3.SetColor(col);
		AdjustPositions();
	}
	void ScrollOut(float alpha)
	{
		TVector3 pos = mEndPos.Lerp(mStartPos, alpha);
		TColor col = new TColor(1, 1, 1, 1 - alpha);
		mLight1.SetPosition(pos);
		mLight1.SetColor(col);
		mLight2.SetColor(col);
		mLight3.SetColor(col);
		AdjustPositions();
	}

	void SwitchOnRedLights(float alpha)
	{
		// The light-up phase is split into thirds: alpha 0.2 gives index 0, 0.5 gives 1, 0.9 gives
		// 2, and exactly 1.0 gives 3, which matches no case.
		int index = CMathUtils.Floor(alpha * 3);
		if(index != mLastIndex)
		{
			mLastIndex = index;
			switch(index)
			{
				case 0:	
					mLight1.SetTexture(mRedTexture);
					CAudioEngine.PlaySound("ready");
					break;
				case 1:	
					mLight2.SetTexture(mRedTexture);
					CAudioEngine.PlaySound("ready");
					break;
				case 2:	
					mLight3.SetTexture(mRedTexture);
					CAudioEngine.PlaySound("ready");
					break;
			}
		}
	}
}
