/*
 * Emits particles as billboards in a scene's batch, used as a ring buffer: new particles take the
 * slot after the last active one, and expired ones are retired from the front. The shader gets the
 * time, gravity, scale and duration. Each slot's creation time is kept here to decide when to
 * retire it. Emission alternates between two origins, and each burst is spread from an origin's
 * previous position to its current one. The emitter only emits after Enable(true), Update runs
 * every frame, and Release returns the batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Framework.Gfx;

using Framework;
using Framework.Logic;


namespace Framework.Logic
{
    public class CParticleEmitter: CEntity
    {
        public struct TParams
        {
            public int mSceneId;
            public string mShader;
            public string mTexture;
            public bool mAlphaBlend;
            public int mMaxParticles;
            public int mParticlesPerSecond;
            public float mParticleDuration;
            public TVector2 mParticleDimensions;
            public float mGravity;
            public TVector3 mOrigin1;
            public TVector3 mOrigin2;
            public float mRadius;
            public float mScale;
        }

        /// <summary>
        /// Indexed by billboard slot, so there is one entry per possible billboard.
        /// </summary>
        private struct TParticle
        {
            public bool mAlive;
            public TTime mCreationTime;
        }

        private TParams mParams;
        private CBillboardBatch mBatch;

        //emission
        TTime mEmissionInterval;
        private TTime mEmissionTimer;
        private bool mEnabled;
        TParticle[] mParticles;
        private TVector3 mPrevPos1;
        private TVector3 mPrevPos2;
        private bool mUseOrigin1;
        private TTime mCurrentTime;

        public CParticleEmitter(int entityId, TParams param)
            :
            base(entityId)
        {
            mParams = param;
            mBatch = CEngine.GetScene(param.mSceneId).CreateBillboardBatch(param.mShader, true, param.mMaxParticles, param.mTexture);
            if (param.mAlphaBlend)
            {
                mBatch.GetShader().EnableAlphaBlend(true);
                mBatch.GetShader().EnableAdditiveAlpha(false);
            }
            else
            {
                mBatch.GetShader().EnableAlphaTest(true);
            }
            // Depth writes are off so that particles do not hide one another through the depth
            // buffer.
            mBatch.GetShader().EnableDepthWrite(false);
            mBatch.GetShader().SetCurrentTime(0);
            mBatch.GetShader().SetGravity(param.mGravity);
            mBatch.GetShader().SetParticleScale(param.mScale);
            mBatch.GetShader().SetParticleDuration(param.mParticleDuration);

            // The interval is in whole milliseconds per particle: 30 per second gives 33 ms, and
            // more than 1000 per second gives 0, which UpdateEmission handles separately.
            mEmissionInterval = new TTime(param.mParticlesPerSecond > 0 ? 1000 / param.mParticlesPerSecond : 0);
            mEmissionTimer = new TTime();
            mEnabled = false;

            mParticles = new TParticle[param.mMaxParticles];
            mPrevPos1 = param.mOrigin1;
            mPrevPos2 = param.mOrigin2;
            mUseOrigin1 = true;
        }

        public void Release()
        {
            CEngine.GetScene(mParams.mSceneId).DestroyBillboardBatch(ref mBatch);
        }

        public void Enable(bool enable)
        {
            if (enable == true && mEnabled == false)
            {
                // Only a change from off to on clears the timer, which drops time left over from
                // before the emitter was disabled.
                mEmissionTimer.Clear();
            }
            mEnabled = enable;
        }

        public override void Update(TTime elapsed)
        {
            mCurrentTime += elapsed;
            mBatch.GetShader().SetCurrentTime(mCurrentTime.ToFloatSeconds());

            // Retiring expired particles first frees their slots for this frame's new ones.
            RemoveDeadParticles(elapsed);

            int firstIndex;
            int lastIndex;
            if (mEnabled == true && UpdateEmission(elapsed, out firstIndex, out lastIndex))
            {
                mBatch.UpdateVertexBuffer(firstIndex, lastIndex);
            }

            mBatch.SetBoundingSphere(mParams.mOrigin1, mParams.mRadius);
        }

        private bool UpdateEmission(TTime elapsed, out int firstIndex, out int lastIndex)
        {
            bool retVal = false;
            firstIndex = 0;
            lastIndex = 0;
            //emission
            mEmissionTimer += elapsed;
            if (mParams.mParticlesPerSecond > 0 && mEmissionTimer >= mEmissionInterval)
            {
                //compute number of particles to create this time
                //emission timer remainder
                TTime remainder = mEmissionTimer - mEmissionInterval;
                //1 particle for each emitter interval
                //+ extra particles that could be added cause elapsed > emission interval
                int intervalMs = mEmissionInterval.ToMilliseconds();
                // With a 33 ms interval and 100 ms accumulated, the remainder is 67 and amount is
                // 1 + 67/33 = 3. With 2000 per second and 16 ms, amount is 1 + 16*2000/1000 = 33.
                // The timer is then cleared, so the 1 ms left over in the first case is not
                // carried forward.
                int amount = intervalMs > 0
                    ? 1 + remainder.ToMilliseconds() / intervalMs
                    : 1 + remainder.ToMilliseconds() * mParams.mParticlesPerSecond / 1000;
                mEmissionTimer.Clear();
                //address particle buffer, set its properties and activate it
                retVal = EmitNewParticles(amount, out firstIndex, out lastIndex);
            }
            return retVal;
        }

        private bool EmitNewParticles(int amount, out int firstIndex, out int lastIndex)
        {
            bool retVal = false;

            bool flipX = false;
            bool flipY = false;
            //local time value
            float currentTime = mCurrentTime.ToFloatSeconds();

            firstIndex = 0;
            lastIndex = 0;
            //temp vector computations
            TVector2 initialUV = new TVector2(0, 0);
            TVector2 scale = new TVector2(1, 1);
            //emit new particles
            for (int i = 0; i < amount; i++)
            {
                // For amount 4 the factor runs 1, 0.75, 0.5, 0.25, which spreads the burst between
                // the previous and current origin.
                float lerp = 1.0f - ((float)i / amount);
                // Once the batch is full, the rest of this burst is dropped.
                if (mBatch.GetActiveBillboards() < mBatch.GetMaxBillboards())
                {
                    TVector3 pos = mUseOrigin1 ? mPrevPos1.Lerp(mParams.mOrigin1, lerp) : mPrevPos2.Lerp(mParams.mOrigin2, lerp);
                    
                    //new particle is created
                    mBatch.IncActiveBillboards(1);
                    //get index of the new particle
                    int index = mBatch.GetLastBillboardIndex();
                    mBatch.SetBillboardData(index, pos, mParams.mParticleDimensions, initialUV, scale, 1, currentTime, flipX, flipY);
                    if (i == 0)
                    {
                        firstIndex = index;
                    }
                    lastIndex = index;
                    //create particle
                    mParticles[index].mAlive = true;
                    mParticles[index].mCreationTime = mCurrentTime;
                    // Successive particles in one call cycle through no flip, flip X, flip Y and
                    // both.
                    flipX = !flipX;
                    if (flipX == false)
                    {
                        flipY = !flipY;
                    }
                    mUseOrigin1 = !mUseOrigin1;
                    retVal = true;
                }
            }
            return retVal;
        }

        private void RemoveDeadParticles(TTime elapsed)
        {
            // Starts from the oldest slot. Since slots fill in creation order, the first particle
            // still within its duration ends the scan.
            int index = mBatch.GetFirstBillboard();
            int numParticles = mBatch.GetActiveBillboards();
            int maxParticles = mParticles.Length;

            //only check forwards, backwards can check indefinitely
            while (numParticles > 0 && mParticles[index].mAlive == true)
            {
                float particleDuration = (mCurrentTime - mParticles[index].mCreationTime).ToFloatSeconds();

                // With a 2 s duration and ages 2.5, 2.1 and 1.0 from the front, two particles are
                // retired and the scan stops at the third.
                if (particleDuration > mParams.mParticleDuration)
                {
                    mParticles[index].mAlive = false;
                    mBatch.DecActiveBillboards(1);
                    mBatch.IncFirstBillboard(1);
                    numParticles--;
                    index = (index + 1) % maxParticles;
                }
                else
                {
                    numParticles = 0;
                }
            }
        }

        /// <summary>
        /// The old origin becomes the previous position, so the next burst is spread from there to
        /// the new one.
        /// </summary>
        public void SetPosition1(TVector3 pos)
        {
            mPrevPos1 = mParams.mOrigin1;
            mParams.mOrigin1 = pos;
        }

        public void SetPosition2(TVector3 pos)
        {
            mPrevPos2 = mParams.mOrigin2;
            mParams.mOrigin2 = pos;
        }
    }
}
