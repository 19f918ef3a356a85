/*
 * Collects scene nodes each frame and draws them: plain nodes in a sorted 3D pass, sprites in a 2D
 * pass inside one SpriteBatch. AddNode routes each non-null node to one of two lists by whether it
 * is a CSprite. Render3d and Render2d each sort, draw and then clear their own list, so nodes must
 * be added again every frame. Render2d first lets an optional post-processor draw, then draws
 * sprites and any registered callbacks within one Begin/End pair, with alpha testing switched on
 * only for that span.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
	internal class CSceneRenderer
	{
		private CArray<CSceneNode> mNodes;
		private CArray<CSceneNode> mSprites;
		private SpriteBatch mBatch;
		/// <summary>
		/// Multicast delegate: AddDrawSpriteCallback combines handlers, and they run in order after
		/// the sprites, on the same open batch.
		/// </summary>
		private CEngine.DrawSpriteCallback mSpriteCallback;
		private CPostProcessor mPostProcessor;

		internal CSceneRenderer()
		{
			mNodes = new CArray<CSceneNode>();
			mSprites = new CArray<CSceneNode>();
			mBatch = new SpriteBatch(CEngine.GetDevice());
			mSpriteCallback = null;
			mPostProcessor = null;
		}

		internal void SetPostProcessor(CPostProcessor post)
		{
			mPostProcessor = post;
		}

		internal CPostProcessor GetPostProcessor()
		{
			return mPostProcessor;
		}

		internal void AddDrawSpriteCallback(CEngine.DrawSpriteCallback callback)
		{
			mSpriteCallback += callback;
		}

		internal void AddNode(CSceneNode node)
		{
			if( node != null )
			{
				if( node is CSprite )
				{
					mSprites.Add(node);
				}
				else
				{
					mNodes.Add(node);
				}
			}
		}

		internal void Render3d(CCamera cam)
		{
			if( mNodes.Size() > 0 )	// Don't sort if not required
			{
				mNodes.Sort(CompareNodes);

				for( int i = 0; i < mNodes.Size(); i++ )
				{
					mNodes.Get(i).Render(cam);
				}

				// Clearing here means a node is drawn for one frame only unless it is added again.
				mNodes.Clear();
			}
		}

		internal void Render2d(CCamera cam)
		{
			if( mPostProcessor != null )
			{
				mPostProcessor.Render(mBatch);
			}

			// The block also runs with no sprites when a callback exists, so callbacks always get
			// an open batch to draw into.
			if( mSprites.Size() > 0 || mSpriteCallback != null )		// Don't sort if not required
			{
				CEngine.EnableAlphaTest(true);
				// CSprite reads this static batch in its Render and skips drawing while it is
				// null, so it must be set before the sprite loop.
				CSprite.SetBatch(mBatch);
				mBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
				// In Deferred mode sprites are drawn in the order they are submitted, so this sort
				// decides the layering even though it runs after Begin.
				mSprites.Sort(CompareSprites);

				for( int i = 0; i < mSprites.Size(); i++ )
				{
					mSprites.Get(i).Render(cam);
				}

				if( mSpriteCallback != null )
				{
					mSpriteCallback(mBatch);
				}

				mBatch.End();
				mSprites.Clear();
				CEngine.EnableAlphaTest(false);
			}
		}

		/// <summary>
		/// Opaque nodes sort before transparent ones, and within each group a lower render order
		/// comes first. Transparent nodes with equal order go farthest first: squared distances 9
		/// and 4 give 5 &gt; 0, so the result is -1 and node1 draws first.
		/// </summary>
		private static int CompareNodes(CSceneNode node1, CSceneNode node2)
		{
			int res = 0;

			if( node1.IsTransparent() )
			{
				if( node2.IsTransparent() )
				{
					int rendOrder = node1.GetRenderOrder() - node2.GetRenderOrder();
					if( rendOrder == 0 )
					{
						// Sort back-to-front
						float distance = node1.GetSqDistToCam() - node2.GetSqDistToCam();
						res = (distance > 0.0f) ? -1 : (distance < 0.0f) ? 1 : 0;
					}
					else
					{
						// Clamp maps the raw difference to -1, 0 or 1, e.g. orders 3 and 7 give
						// -4, clamped to -1.
						res = CMathUtils.Clamp(rendOrder, -1, 1);
					}
				}
				else
				{
					res = 1;
				}
			}
			else if( node2.IsTransparent() )
			{
				res = -1;
			}
			else
			{
				int rendOrder = node1.GetRenderOrder() - node2.GetRenderOrder();
				res = CMathUtils.Clamp(rendOrder, -1, 1);
			}
			return res;
		}

		/// <summary>
		/// Sprites are ordered only by render order; transparency and distance play no part.
		/// </summary>
		private static int CompareSprites(CSceneNode node1, CSceneNode node2)
		{
			int rendOrder = node1.GetRenderOrder() - node2.GetRenderOrder();
			return CMathUtils.Clamp(rendOrder, -1, 1);
		}

	} // Framework.Gfx.CSceneRenderer
} // Framework.Gfx
