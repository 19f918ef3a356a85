using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace OverlayDrawing
{
    /// <summary>
    /// Lines waiting to be drawn by RoundLineManager, as the instance data of its effect: line n is
    /// entry n % linesPerBatch of sub-buffer n / linesPerBatch.
    /// </summary>
    public class LineBuffer
    {
        public class SubBuffer
        {
            /// <summary>
            /// Start X, start Y, end X, end Y of each line.
            /// </summary>
            public Vector4[] positionData = new Vector4[RoundLineManager.linesPerBatch];
            public Vector4[] colorData = new Vector4[RoundLineManager.linesPerBatch];
            public float[] radiusData = new float[RoundLineManager.linesPerBatch];
        }

        public int count;
        /// <summary>
        /// Kept across Clear, so a frame reuses the arrays of the frames before it.
        /// </summary>
        public List<SubBuffer> subBuffers = new List<SubBuffer>();

        public void Add(Vector2 start, Vector2 end, Color color, float radius)
        {
            int sub = count / RoundLineManager.linesPerBatch;
            int index = count % RoundLineManager.linesPerBatch;
            if (sub == subBuffers.Count)
                subBuffers.Add(new SubBuffer());

            subBuffers[sub].positionData[index] = new Vector4(start.X, start.Y, end.X, end.Y);
            subBuffers[sub].colorData[index] = color.ToVector4();
            subBuffers[sub].radiusData[index] = radius;
            ++count;
        }

        public void Clear()
        {
            count = 0;
        }
    }
}
