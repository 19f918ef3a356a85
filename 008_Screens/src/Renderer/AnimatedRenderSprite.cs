using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// A sprite that steps through frames over time. Position, rotation, colour and width apply
    /// to every frame.
    /// </summary>
    public class AnimatedRenderSprite
    {
        private List<RenderSprite> m_frames;
        /// <summary>
        /// The time, in seconds from the start, at which each frame ends.
        /// </summary>
        private List<float> m_frameEnds;
        private bool m_bLoop;
        private float m_fTimer;

        /// <summary>
        /// Frames cut from a sheet: columns by rows of rectangles the size of firstFrame, read
        /// along each row from firstFrame, each shown for frameTime seconds.
        /// </summary>
        public AnimatedRenderSprite(string sheet, float frameTime, bool loop, Rectangle firstFrame, int columns, int rows, float depth)
        {
            m_frames = new List<RenderSprite>();
            m_frameEnds = new List<float>();
            for (int j = 0; j < rows; j++)
            {
                for (int i = 0; i < columns; i++)
                {
                    Rectangle r = firstFrame;
                    r.Offset(i * firstFrame.Width, j * firstFrame.Height);
                    m_frames.Add(SpriteManager.GetSprite(sheet, r, Vector2.Zero, depth));
                    m_frameEnds.Add(frameTime * m_frames.Count);
                }
            }
            m_bLoop = loop;
        }

        /// <summary>
        /// Frames from separate sprites; frames holds the time each one ends.
        /// </summary>
        public AnimatedRenderSprite(List<RenderSprite> sprites, List<float> frames, bool loop)
        {
            m_frames = sprites;
            m_frameEnds = frames;
            m_bLoop = loop;
        }

        public float Timer
        {
            get { return m_fTimer; }
            set { m_fTimer = value; }
        }

        public RenderSprite GetRenderSprite()
        {
            int i = 0;
            while (i < m_frames.Count - 1 && m_fTimer >= m_frameEnds[i])
            {
                i++;
            }
            return m_frames[i];
        }

        public Vector2 Position
        {
            get { return m_frames[0].Position; }
            set
            {
                foreach (RenderSprite s in m_frames)
                {
                    s.Position = value;
                }
            }
        }

        public float Rotation
        {
            get { return m_frames[0].Rotation; }
            set
            {
                foreach (RenderSprite s in m_frames)
                {
                    s.Rotation = value;
                }
            }
        }

        public Color Color
        {
            get { return m_frames[0].Color; }
            set
            {
                foreach (RenderSprite s in m_frames)
                {
                    s.Color = value;
                }
            }
        }

        public float WidthScale
        {
            get { return m_frames[0].WidthScale; }
            set
            {
                foreach (RenderSprite s in m_frames)
                {
                    s.WidthScale = value;
                }
            }
        }

        /// <summary>
        /// Runs the clock; a looping animation starts over after its last frame, another stops
        /// on it.
        /// </summary>
        public void Update(TimeTracker gameTime)
        {
            float length = m_frameEnds[m_frameEnds.Count - 1];
            m_fTimer += gameTime.FractionOfSecond;
            if (m_bLoop)
            {
                m_fTimer %= length;
            }
            else if (m_fTimer > length)
            {
                m_fTimer = length;
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            GetRenderSprite().Draw(gameTime);
        }
    }
}
