/*
 * Flashes a curve warning on the screen scene. Once the car is past 65% of its sector and the next
 * section is not straight, the sprite for that section type is shown for mMaxTime and then hidden.
 * mLastSectionIndex keeps the same section from triggering twice.
 */
using Framework;
using Framework.Gfx;
using Framework.Gui;

public class CCurveIndicator
{
	private CSprite[] mSprites;
	private CSprite mCurrentSprite;
	private TTime mCurrentTime = new TTime();
	private TTime mMaxTime = new TTime(1500);
	private int mLastSectionIndex = -1;

	public CCurveIndicator(float offsY)
	{
		// Three textures are loaded twice, and the first three copies are drawn mirrored, giving
		// six sprites indexed by section type minus one.
		mSprites = new CSprite[6];
		mCurrentSprite = null;
		CScene scene = CEngine.GetScene((int)ESceneId.SCREEN);
		mSprites[0] = scene.CreateSprite("gui\\textures\\CurveWideRight", null);
		mSprites[1] = scene.CreateSprite("gui\\textures\\Curve90Right", null);
		mSprites[2] = scene.CreateSprite("gui\\textures\\CurveClosedRight", null);
		mSprites[3] = scene.CreateSprite("gui\\textures\\CurveWideRight", null);
		mSprites[4] = scene.CreateSprite("gui\\textures\\Curve90Right", null);
		mSprites[5] = scene.CreateSprite("gui\\textures\\CurveClosedRight", null);
		int screenWidth = CEngine.GetScreenWidth();
		int screenHeight = CEngine.GetScreenHeight();
		for (int i = 0; i < mSprites.Length; i++)
		{
			// Drawn at half the texture size scaled to the window, centred horizontally and a
			// third of the way down, moved by offsY.
			int width = CMathUtils.Round(mSprites[i].GetTextureWidth() * CWindowManager.GetScaleX() / 2);
			int height = CMathUtils.Round(mSprites[i].GetTextureHeight() * CWindowManager.GetScaleY() / 2);
			float x = (screenWidth - width) / 2;
			float y = (screenHeight - height) / 3 + offsY;
			mSprites[i].SetPosition(x, y, 0);
			mSprites[i].Enable(false);
			mSprites[i].SetFlipHorizontal(i < 3);
			mSprites[i].SetDestWidth(width);
			mSprites[i].SetDestHeight(height);
			mSprites[i].SetColor(new TColor(1, 1, 1, 0.6f));
		}
	}

	public void Update(TTime elapsed, float sectorDistance, float sectorLength, int nextsectionIndex, CTrackGuide.ESectionType nextSectionType)
	{
		if (mCurrentSprite != null)
		{
			mCurrentTime += elapsed;
			// Only one warning shows at a time; new curves are ignored until this one times out.
			if (mCurrentTime > mMaxTime)
			{
				mCurrentSprite.Enable(false);
				mCurrentSprite = null;
			}
		}
		else
		{
			// E.g. in a sector of length 200 the warning appears past distance 130.
			if ((nextsectionIndex != mLastSectionIndex) && (nextSectionType != CTrackGuide.ESectionType.STRAIGHT) && (sectorDistance > (sectorLength * 0.65f)))
			{
				mCurrentSprite = mSprites[(int)nextSectionType - 1];
				mCurrentSprite.Enable(true);
				mCurrentTime = new TTime();
				mLastSectionIndex = nextsectionIndex;
			}
		}
	}

	public void Release()
	{
		mCurrentSprite = null;
		for (int i = 0; i < mSprites.Length; i++)
		{
			if (mSprites[i] != null)
			{
				CEngine.GetScene((int)ESceneId.SCREEN).DestroySprite(ref mSprites[i]);
			}
		}
	}
}
