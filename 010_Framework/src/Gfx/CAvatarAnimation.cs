/*
 * Drives an avatar's bone pose from either a preset animation or a custom keyframe animation
 * loaded through CEngine, and can bake a time range into a table of bone matrices. When a custom
 * player is set it takes precedence in Update, SetTime and GetBones, and RemoveCustom falls back
 * to the preset player. CacheKeyFrames samples the pose at even steps. After that, a SetTime
 * inside the cached range selects the nearest sample, and GetBones returns it instead of the live
 * pose until a SetTime misses the range or ClearCache runs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Framework.Gfx
{
	internal class CAvatarAnimation
	{
		#region Constructors and Destructors

		internal				CAvatarAnimation()
		{
			mDefaultAnim			= new AvatarAnimation(AvatarAnimationPreset.None);
			mCustomAnim				= null;
			mCachedKeyFrames		= null;
			mCachedStartTime		= new TTime();
			mCachedEndTime			= new TTime();
			mCurrentCachedKeyFrame	= null;
		}

		#endregion

		#region Accessors

		/// <summary>
		/// Precedence is the cached sample chosen by the last SetTime, then the custom player, then
		/// the preset player.
		/// </summary>
		internal IList<Matrix>				GetBones()
		{
			if (mCurrentCachedKeyFrame != null)
			{
				return mCurrentCachedKeyFrame;
			}
			if (mCustomAnim == null)
			{
				return mDefaultAnim.BoneTransforms;
			}
			return mCustomAnim.BoneTransforms;
		}

		/// <summary>
		/// Only the preset animation supplies a facial expression; while a custom player is set, a
		/// default-constructed expression is returned.
		/// </summary>
		internal AvatarExpression			GetExpression()
		{
			if (mCustomAnim == null)
			{
				return mDefaultAnim.Expression;
			}
			return new AvatarExpression();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Advances only the active player and leaves any cached selection alone, so GetBones keeps
		/// returning the sample picked by the last SetTime.
		/// </summary>
		internal void						Update(TTime delta, bool loop)
		{
			System.TimeSpan span = delta.ToTimeSpan();
			if (mCustomAnim != null)
			{
				mCustomAnim.Update(span, loop);
			}
			else
			{
				mDefaultAnim.Update(span, loop);
			}
		}

		/// <summary>
		/// The cache is tried first; the live player is repositioned only when no cached sample
		/// covers the time.
		/// </summary>
		internal void						SetTime(TTime time)
		{
			bool cached = SetTimeCached(time);
			if (!cached)
			{
				System.TimeSpan span = time.ToTimeSpan();
				if (mCustomAnim != null)
				{
					mCustomAnim.CurrentPosition = span;
				}
				else
				{
					mDefaultAnim.CurrentPosition = span;
				}
			}
		}

		internal void						PlayDefault(AvatarAnimationPreset anim)
		{
			mDefaultAnim = new AvatarAnimation(anim);
		}

		/// <summary>
		/// When LoadAnimation returns null, any custom player already set stays active.
		/// </summary>
		internal void						PlayCustom(string name)
		{
			CustomAvatarAnimation.CustomAvatarAnimationData anim = CEngine.LoadAnimation(name);
			if (anim != null)
			{
				mCustomAnim = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(anim.Name, anim.Length, anim.Keyframes);
			}
		}

		internal void						RemoveCustom()
		{
			mCustomAnim = null;
		}

		/// <summary>
		/// Example: start 0 s, end 2 s, interval 0.5 s gives a range of 2 and Round(4) = 4 frames,
		/// and the step is rebuilt as Round(1000 × 2 / 4) = 500. When the count rounds to zero or
		/// less (end not after start, or an interval far larger than the range), the previous cache
		/// is kept untouched.
		/// </summary>
		internal void						CacheKeyFrames(TTime startTime, TTime endTime, TTime interval)
		{
			float startSeconds	= startTime.ToFloatSeconds();
			float endSeconds	= endTime.ToFloatSeconds();
			float timeRange		= endSeconds - startSeconds;
			int numKeyframes	= CMathUtils.Round(timeRange / interval.ToFloatSeconds());

			// store cached key frames
			if (numKeyframes > 0)
			{
				mCachedStartTime		= startTime;
				mCachedEndTime			= endTime;
				interval				= new TTime(CMathUtils.Round(1000.0f * timeRange / numKeyframes));
                // Dropping the old cache first makes the SetTime below a cache miss, so the live
                // player is moved to startTime and GetBones reads live bones while sampling.
                mCachedKeyFrames		= null;
				SetTime(startTime);
				mCachedKeyFrames		= new CArray<TCachedKeyFrame>(numKeyframes);
				for (int i = 0; i < numKeyframes; i++)
				{
					// Each sample copies the bones into its own array, because the player's list
					// changes on the following Update.
					TCachedKeyFrame keyFrame = new TCachedKeyFrame(GetBones());
					mCachedKeyFrames.Add(keyFrame);	
					Update(interval, false);
				}
			}
		}

		/// <summary>
		/// Maps the time linearly onto the sample indices 0 to count − 1. Example: start 0 s, end 2
		/// s, 4 samples, time 1.2 s gives pct 0.6, then Round(0.6 × 3) = Round(1.8) = 2. The
		/// previous selection is cleared first, so a miss or an empty cache makes GetBones fall
		/// back to the player.
		/// </summary>
		private bool						SetTimeCached(TTime time)
		{
			mCurrentCachedKeyFrame = null;
			if (mCachedKeyFrames != null
				&& (time.ToMilliseconds() >= mCachedStartTime.ToMilliseconds())
				&& (time.ToMilliseconds() <= mCachedEndTime.ToMilliseconds()))
			{
				float timePct = (time.ToFloatSeconds() - mCachedStartTime.ToFloatSeconds())
					/ (mCachedEndTime.ToFloatSeconds() - mCachedStartTime.ToFloatSeconds());
				// Guards against float error pushing the fraction just outside 0..1 at the range
				// ends.
				timePct = CMathUtils.Clamp(timePct, 0.0f, 1.0f);

				int keyFrame				= CMathUtils.Round(timePct * (mCachedKeyFrames.Size() - 1));
				mCurrentCachedKeyFrame		= mCachedKeyFrames.Get(keyFrame).mBones;
			}
			return mCurrentCachedKeyFrame != null;
		}

		internal void						ClearCache()
		{
			mCachedKeyFrames		= null;
			mCurrentCachedKeyFrame	= null;
		}
		
		#endregion

		#region Structs
		
		/// <summary>
		/// Holds its own copy of one sampled pose.
		/// </summary>
		private struct TCachedKeyFrame
		{
			public					TCachedKeyFrame(IList<Matrix> bones)
			{
				mBones = new Matrix[bones.Count];
				bones.CopyTo(mBones, 0);
			}
			public Matrix[] mBones;
		}
		
		#endregion

		#region Attributes

		private AvatarAnimation									mDefaultAnim;
		private CustomAvatarAnimation.CustomAvatarAnimationPlayer mCustomAnim;
		private CArray<TCachedKeyFrame>							mCachedKeyFrames;
		private TTime											mCachedStartTime;
		private TTime											mCachedEndTime;
		/// <summary>
		/// Bones of the sample selected by the last SetTime; null means the live pose is used.
		/// </summary>
		private IList<Matrix>									mCurrentCachedKeyFrame;

		#endregion
	}
}
