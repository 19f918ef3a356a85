/*
 * A grid of heights read from a texture and stored row by row, indexed by x + y * width. Reads
 * clamp coordinates to the nearest edge, while writes drop cells outside the grid and clamp
 * heights to 0..1. MergeSpline reshapes the terrain along a spline under a slope limit and returns
 * a mask of the cells it touched. ApplyBlur and ResampleToHalfSize each replace the whole buffer,
 * and ResampleToHalfSize also changes the size.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Framework.Gfx
{
    public class CHeightMap
    {
        int         mSizeX;
        int         mSizeY;
        float[]     mHeightBuffer;

        /// <summary>
        /// Each supported format is reduced to one float per texel; for any format not listed,
        /// every height stays at zero.
        /// </summary>
        public CHeightMap(Texture2D tex)
        {
            mSizeX = tex.Width;
            mSizeY = tex.Height;
            mHeightBuffer = new float[mSizeX * mSizeY];

            switch (tex.Format)
            {
                case SurfaceFormat.Color:
                {
                    Color[] colorBuffer = new Color[mHeightBuffer.Length];
                    tex.GetData(colorBuffer);
                    for (int i = 0; i < colorBuffer.Length; ++i)
                    {
                        // Only the red channel is kept, divided by 255, so R = 51 gives 0.2.
                        mHeightBuffer[i] = colorBuffer[i].R / 255.0f;
                    }
                    break;
                }

                case SurfaceFormat.Rgba64:
                {
                    Rgba64[] colorBuffer = new Rgba64[mHeightBuffer.Length];
                    tex.GetData(colorBuffer);
                    for (int i = 0; i < colorBuffer.Length; ++i)
                    {
                        // ToVector4 maps each channel to 0..1, and X is the red channel.
                        mHeightBuffer[i] = colorBuffer[i].ToVector4().X;
                    }
                    break;
                }

                case SurfaceFormat.Bgr32:
                {
                    Rgba32[] colorBuffer = new Rgba32[mHeightBuffer.Length];
                    tex.GetData(colorBuffer);
                    for (int i = 0; i < colorBuffer.Length; ++i)
                    {
                        mHeightBuffer[i] = colorBuffer[i].ToVector4().X;
                    }
                    break;
                }

                case SurfaceFormat.Single:
                {
                    tex.GetData(mHeightBuffer);
                    break;
                }

                case SurfaceFormat.HalfSingle:
                {
                    HalfSingle[] halfBuffer = new HalfSingle[mHeightBuffer.Length];
                    tex.GetData(halfBuffer);
                    for (int i = 0; i < halfBuffer.Length; ++i)
                    {
                        // The raw 16-bit half bits are decoded as a half float.
                        mHeightBuffer[i] = halfBuffer[i].ToSingle();
                    }
                    break;
                }
            }
        }

        public int GetSizeX()
        {
            return mSizeX;
        }

        public int GetSizeY()
        {
            return mSizeY;
        }

        public float GetPointHeight(int x, int y)
        {
            // Out-of-range coordinates read the nearest edge cell: (-3, 5) reads (0, 5).
            x = CMathUtils.Clamp(x, 0, mSizeX - 1);
            y = CMathUtils.Clamp(y, 0, mSizeY - 1);
            return mHeightBuffer[x + y * mSizeX];
        }

        public void SetPointHeight(int x, int y, float height)
        {
            if (x >= 0 && x < mSizeX && y >= 0 && y < mSizeY)
            {
                // Heights are clamped on write, so 1.4 is stored as 1.
                mHeightBuffer[x + y * mSizeX] = CMathUtils.Clamp(height, 0.0f, 1.0f);
            }
        }
        
        /// <summary>
        /// Walks the spline in steps of 0.3 units, limiting how far each sample's height may move
        /// from the previous one. Once the slope limit could no longer bring the path back to its
        /// starting height by the end, it switches to a constant change per step that spreads the
        /// gap over the remaining steps. The returned mask, sized like the map, marks each in-grid
        /// cell the walk sampled or wrote.
        /// </summary>
        public bool[] MergeSpline(CBezierSpline spline, float maxSlope)
        {
            int index = 0;
            float subTime = 0.0f;
            float distance = 0.0f;
            float prevHeight = -1.0f;
            
            float pointHeight = -1.0f;
            
            float distanceStep = 0.3f;
            int smoothRadius = 12;
            
            bool[] pointsModified = new bool[mSizeX * mSizeY];
            
            bool useDiff = false;
            float diff = 0.0f;

            System.Array.Clear(pointsModified, 0, pointsModified.Length);
            // Converts maxSlope from a per-unit to a per-step limit: with 0.3-unit steps, a slope
            // of 0.02 allows 0.006 per step.
            maxSlope *= distanceStep;
            
            float totalLength = spline.GetTotalLength();
            
            while (distance < totalLength)
            {
                TVector3 pos, tang, norm;
                spline.GetPoint(ref index, ref subTime, out pos, out tang, out norm);

                // height conversion
                int x = mSizeX - CMathUtils.Round(pos.mX);
                // Grid axes run opposite to world axes: on a 256-wide map, pos.mX = 10.4 rounds to
                // 10 and maps to x = 246.
                int y = mSizeY - CMathUtils.Round(pos.mZ);
                
                float height = GetPointHeight(x, y);
                // Cells outside the map are skipped here, as SetPointHeight skips them.
                if (x >= 0 && x < mSizeX && y >= 0 && y < mSizeY)
                {
                    pointsModified[x + y * mSizeX] = true;
                }
                
                // pointHeight holds the terrain height at the first sample, the level the path is
                // steered back toward.
                if (pointHeight < 0.0f)
                {
                    pointHeight = height;
                }
                
                if (useDiff)
                {
                    height = prevHeight + diff;
                }
                else
                {
                    if (prevHeight >= 0)
                    {
                        // progressive
                        float localMaxSlope = (height - prevHeight);
                        // When the raw step exceeds the limit, the height is clamped to the
                        // previous height plus or minus maxSlope and written back: previous 0.50,
                        // raw 0.52 and limit 0.006 give 0.506.
                        if (CMathUtils.Abs(localMaxSlope) > maxSlope)
                        {
                            height = prevHeight + CMathUtils.Clamp(localMaxSlope, -maxSlope, maxSlope);
                            SetPointHeight(x, y, height);
                        }
                    }
                    
                    // desprogressive
                    float localMaxSlope2 = height - pointHeight;
                    // Counts the steps left to the end of the spline, rounded up.
                    int steps = CMathUtils.Ceiling((totalLength - distance) / distanceStep);
                    // If the maximum slope over all remaining steps cannot close the gap to the
                    // starting height, a fixed per-step change is chosen instead: a gap of 0.1
                    // over 10 steps with limit 0.006 (0.06 in total) gives diff = -0.01. useDiff
                    // is never reset, so every later sample follows that line.
                    if (CMathUtils.Abs(localMaxSlope2) > (steps * maxSlope))
                    {
                        useDiff = true;
                        diff = -localMaxSlope2 / steps;
                    }
                }

                // Sets cells 1 to 12 step lengths (up to 3.6 units) along the spline normal, on
                // both sides, to the path height, giving a flat cross-section.
                for (int i = 1; i <= smoothRadius; ++i)
                {
                    TVector3 newPos = pos + norm * distanceStep * i;
                    int newX = mSizeX - CMathUtils.Round(newPos.mX);
                    int newY = mSizeY - CMathUtils.Round(newPos.mZ);

                    SetPointHeight(newX, newY, height);
                    // Side cells outside the map are skipped too.
                    if (newX >= 0 && newX < mSizeX && newY >= 0 && newY < mSizeY)
                    {
                        pointsModified[newX + newY * mSizeX] = true;
                    }

                    newPos = pos - norm * distanceStep * i;
                    newX = mSizeX - CMathUtils.Round(newPos.mX);
                    newY = mSizeY - CMathUtils.Round(newPos.mZ);

                    SetPointHeight(newX, newY, height);
                    if (newX >= 0 && newX < mSizeX && newY >= 0 && newY < mSizeY)
                    {
                        pointsModified[newX + newY * mSizeX] = true;
                    }
                }

                // subTime and distance advance together by one step, and the loop ends once
                // distance reaches the spline's total length.
                subTime += distanceStep;
                distance += distanceStep;

                prevHeight = height;
            }
            
            return pointsModified;
        }
        
        /// <summary>
        /// Bilinear interpolation between the four surrounding cells: at (2.25, 3.5) it blends
        /// columns 2 and 3 with weight 0.25 and rows 3 and 4 with weight 0.5. At or past an edge
        /// both indices clamp to the same cell, so the result is the edge height whatever the
        /// factor.
        /// </summary>
        public float GetInterpolatedPointHeight(float x, float y)
        {
            int x0 = (int)Math.Floor(x);
            int x1 = x0 + 1;
            
            int y0 = (int)Math.Floor(y);
            int y1 = y0 + 1;
            
            x0 = CMathUtils.Clamp(x0, 0, mSizeX - 1);
            y0 = CMathUtils.Clamp(y0, 0, mSizeY - 1);
            x1 = CMathUtils.Clamp(x1, 0, mSizeX - 1);
            y1 = CMathUtils.Clamp(y1, 0, mSizeY - 1);

            float height00 = mHeightBuffer[x0 + y0 * mSizeX];
            float height01 = mHeightBuffer[x0 + y1 * mSizeX];
            float height10 = mHeightBuffer[x1 + y0 * mSizeX];
            float height11 = mHeightBuffer[x1 + y1 * mSizeX];

            float xFactor = x - x0;
            float yFactor = y - y0;

            float height0 = CMathUtils.Lerp(height00, height10, xFactor);
            float height1 = CMathUtils.Lerp(height01, height11, xFactor);

            return CMathUtils.Lerp(height0, height1, yFactor);
        }

        public void SaveAsPNG(GraphicsDevice device, string fileName)
        {
            Texture2D tex = new Texture2D(device, mSizeX, mSizeY, false, SurfaceFormat.Color);
            Color[] buffer = new Color[mHeightBuffer.Length];
            for (int i = 0; i < buffer.Length; ++i)
            {
                // The height is scaled to 0..255 and rounded; Convert.ToByte throws an
                // OverflowException for anything outside 0..255, which a height slightly above 1
                // or below 0 from a Single-format source produces.
                buffer[i].R = Convert.ToByte(CMathUtils.Round(mHeightBuffer[i] * 255));
                buffer[i].G = buffer[i].R;
                buffer[i].B = buffer[i].R;
                buffer[i].A = 255;
            }
            tex.SetData(buffer);
        }

        public void SaveAsDDS(GraphicsDevice device, string fileName)
        {
            Texture2D tex = new Texture2D(device, mSizeX, mSizeY, false, SurfaceFormat.Single);
            tex.SetData(mHeightBuffer);
        }

        public void ApplyBlur(bool[] mask)
        {
            // Results go into a new buffer so that every cell is averaged from neighbours that
            // have not been blurred yet.
            float[] newBuffer = new float[mHeightBuffer.Length];

            for (int y = 0; y < mSizeY; ++y)
            {
                for (int x = 0; x < mSizeX; ++x)
                {
                    float sum = 0;
                    for (int yy = y - 1; yy <= y + 1; ++yy)
                    {
                        for (int xx = x - 1; xx <= x + 1; ++xx)
                        {
                            // A centre weight of 0.2 plus eight neighbours at 0.1 sums to 1.0, so
                            // a flat area keeps its height; edge cells reuse clamped neighbours.
                            float factor = (yy == y) && (xx == x) ? 0.2f : 0.1f;
                            sum += GetPointHeight(xx, yy) * factor;
                        }
                    }
                    newBuffer[x + y * mSizeX] = sum;
                }
            }

            mHeightBuffer = newBuffer;
        }

        public void ResampleToHalfSize()
        {
            int sourceSizeX = mSizeX;
            int sourceSizeY = mSizeY;

            int halfSizeX = sourceSizeX / 2;
            int halfSizeY = sourceSizeY / 2;

            // The buffer holds halfX × halfY heights. With odd sizes the last row and column
            // are dropped.
            float[] newBuffer = new float[halfSizeX * halfSizeY];

            for (int h = 0; h < halfSizeY; ++h)
            {
                int y = h * 2;

                for (int w = 0; w < halfSizeX; ++w)
                {
                    int x = w * 2;

                    // Averages each 2×2 block, so 0.2, 0.4, 0.6 and 0.8 give 0.5. GetPointHeight
                    // still relies on the old size here, which is why the size fields change only
                    // after the loop.
                    float sum = GetPointHeight(x + 0, y + 0) 
                              + GetPointHeight(x + 1, y + 0) 
                              + GetPointHeight(x + 0, y + 1) 
                              + GetPointHeight(x + 1, y + 1);

                    newBuffer[w + h * halfSizeX] = sum / 4.0f;
                }
            }

            mSizeX          = halfSizeX;
            mSizeY          = halfSizeY;
            mHeightBuffer   = newBuffer;
        }
    }
}
