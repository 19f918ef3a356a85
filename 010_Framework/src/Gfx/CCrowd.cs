/*
 * Builds one billboard batch of crowd members. ComputePoints lays out positions in rows along a
 * base segment and repeats that layout with an offset. CreateBillboards then shuffles the
 * positions and gives each a texture frame and a horizontal flip. CreateMultiple gathers points
 * from several parameter sets, but the shader, texture and sizes come only from the first set, so
 * an empty list fails at Get(0).
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using Framework;
using Framework.Gfx;

namespace Framework.Gfx
{
    internal static class CCrowd
    {
        internal static CBillboardBatch Create(TCrowdParams param, TVector3 offset)
        {
            CArray<TVector3> points = new CArray<TVector3>();
            ComputePoints(param, offset, points);
            return CreateBillboards(param, points);
        }

        internal static CBillboardBatch CreateMultiple(CArray<TCrowdParams> paramList, TVector3 offset)
        {
            CArray<TVector3> points = new CArray<TVector3>();
            for (int i = 0; i < paramList.Size(); i++)
            {
                ComputePoints(paramList.Get(i), offset, points);
            }
            return CreateBillboards(paramList.Get(0), points);
        }

        private static void ComputePoints(TCrowdParams param, TVector3 offset, CArray<TVector3> posList)
        {
            //compute spline length
            TVector3 linSegment = param.mBaseEndPoint - param.mBaseStartPoint;
            // The base length sets the column count, so a base of 10 with horizontal spacing 3
            // gives floor(3.33) = 3 columns per row.
            float baseLength = linSegment.Length();

            //number of characters per row
            int numColumns = CMathUtils.Floor(baseLength / param.mHorizontalSpacing);

            //spawn position and increments

            TVector3 spawnPos = param.mBaseStartPoint + offset;

            TVector3 hInc = linSegment.GetNormalized() * param.mHorizontalSpacing;

            // Crossing the base direction with the up axis gives a horizontal vector perpendicular
            // to the base, which is used to step each row in depth.
            TVector3 dInc = linSegment.GetNormalized().Cross(new TVector3(0, 1, 0)) * param.mDepthSpacing;

            //repeat N times
            param.mRepeatTimes = CMathUtils.Max(1, param.mRepeatTimes);
            for(int k=0; k<param.mRepeatTimes; k++)
            {
                for (int j = 0; j < param.mNumRows; j++)
                {
                    // Row j is raised by j vertical spacings and moved j depth spacings against
                    // that perpendicular.
                    TVector3 vSpawnPos = new TVector3(0, j * param.mVerticalSpacing, 0) - dInc*j;

                    for (int i = 0; i < numColumns; i++)
                    {
                        posList.Add(spawnPos + vSpawnPos + hInc * i);
                    }
                }
                // Each repetition starts from the previous start plus the repeat offset, and a
                // repeat count below 1 was raised to 1 above.
                spawnPos += param.mRepeatOffset;
            }
        }

        private static CBillboardBatch CreateBillboards(TCrowdParams param, CArray<TVector3> points)
        {
            int numCharacters = points.Size();

            CBillboardBatch batch = new CBillboardBatch(CEngine.CreateShader(param.mShaderName),
                                                        false, numCharacters, param.mTextureName);

            //graphics
            points.Shuffle(new Random());

            batch.GetShader().EnableAlphaTest(true);
            batch.GetShader().SetFogEnabled(false);

            batch.SetActiveBillboards(numCharacters);

            // With 4 frames each step is 0.25: billboard 0 gets u from 0 to 0.25, billboard 3 gets
            // 0.75 to 1, and billboard 4 wraps back to 0 to 0.25. Because the points were shuffled
            // first, these frames and the odd-index flips are scattered across the crowd.
            float fInc = 1.0f / param.mTextureFrames;
            TVector2 texLower = new TVector2(0, 0);
            TVector2 texUpper = new TVector2(fInc, 1.0f);

            for (int i = 0; i < numCharacters; i++)
            {
                bool flip = ((i & 1) == 0) ? false : true;
                batch.SetBillboardData(i, points.Get(i), param.mBillboardSize, texLower, texUpper, 1, CMathUtils.Lerp(texLower.mX, texUpper.mX, 0.5f), flip, false);
                texLower.mX = (texLower.mX + fInc) % 1.0f;
                texUpper.mX += fInc;
                if (texUpper.mX > 1.0f) texUpper.mX -= 1.0f;                
            }

            batch.UpdateBoundingBox(param.mBillboardSize.mX);
            batch.UpdateVertexBuffer();
            return batch;
        }
    }
}
