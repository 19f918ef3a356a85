/*
 * A gallery node that lays a painting's parts out as a grid inside a screen rectangle, adds a
 * frame, and drives highlighting and arrow-key navigation over the parts. The painting as a whole
 * is marked by a post-process shader inserted into the global shader list, and Update keeps the
 * marked rectangle on the node's world position. Select hands the highlight from the painting to
 * its current part, DeSelect and BackPressed hand it back, and EnterPressed either selects or
 * passes the press on to the part. Profile data fills in each part and, when every part is
 * complete, adds a decorative overlay.
 */
using System;
using MiveFen.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen;
using MiveFen.Graphics;

namespace ChangeOfColor
{
    public class Painting : MiveFen_Node
    {
        private Rectangle m_space = Rectangle.Empty;
        private PaintingPart[] m_parts;
        private string m_content = string.Empty;
        private int m_nrOfParts;
        private int m_nrOfRows;
        /// <summary>
        /// Index into m_parts of the part that holds the highlight; it starts at 0.
        /// </summary>
        private int m_currentSelectedIndex;
        private MarkerPostProcess m_markingShader;
        private bool m_isHighlighted = false;
        private bool m_isSelected = false;
        private int m_sceneStartIndex = 0;
        private int m_completion = 0;
        private bool m_isCleared = false;

        public bool IsHighlighted { get { return m_isHighlighted; } }

        public bool IsSelected { get { return m_isSelected; } }

        public PaintingPart[] Parts { get { return m_parts; } set { m_parts = value; } }

        public bool IsCleared { get { return m_isCleared; } }

        public string Content { get { return m_content; } set { m_content = value; } }

        public Painting(int nrOfParts, int nrOfRows, Rectangle space, string contentDir, string content, int sceneStartIndex)
        {
            m_space = space;
            m_nrOfParts = nrOfParts;
            m_nrOfRows = nrOfRows;
            m_sceneStartIndex = sceneStartIndex;
            m_parts = new PaintingPart[nrOfParts];

            Vector3 offset = Vector3.Zero;
            int nrInRow = 0;
            m_content = content;

            ColorExtractor_Small extractor = new ColorExtractor_Small();

            m_markingShader = new MarkerPostProcess(space);
            m_markingShader.Color = Color.LightBlue;

            // Parts fill columns from top to bottom. Example: 6 parts in 2 rows over a 300x200
            // space gives 100x100 parts at (0,0), (0,100), (100,0), (100,100), (200,0) and
            // (200,100), so there are nrOfParts/nrOfRows columns.
            for (int i = 0; i < nrOfParts; i++)
            {
                // Part folders are numbered from 1, so part 0 reads contentDir/1.
                string partColorItemsDir = contentDir + "/" + (i+1).ToString();
                PaintingPart part = new PaintingPart(partColorItemsDir,content,extractor);

                part.Sprite.Width = Convert.ToInt32(space.Width * ((float)nrOfRows / (float)nrOfParts));
                part.Sprite.Height = Convert.ToInt32((float)space.Height / (float)nrOfRows);

                part.Position = offset;

                part.Sprite.Alignment = OriginStates.TopLeft;
                part.Depth2D = 0.5f;
                // Each part gets the next scene index, so part i goes to sceneStartIndex + i.
                part.ToSceneIndex = sceneStartIndex;

                nrInRow++;
                if (nrInRow == nrOfRows)
                {
                    nrInRow = 0;
                    offset.X += space.Width * ((float)nrOfRows / (float)nrOfParts);
                    offset.Y = 0;
                }
                else
                {
                    offset.Y += (float)space.Height / (float)nrOfRows;
                }

                AddNodeObjectToChildren(part);
                m_parts[i] = part;
                sceneStartIndex++;
            }

            MiveFen_2D_Object frame = new MiveFen_2D_Object();
            // The frame's size and position are fixed multiples of the space's size.
            frame.Sprite = new MiveFen_Sprite(0, 0, Convert.ToInt32(m_space.Width * 1.31f), Convert.ToInt32(m_space.Height * 1.47f));
            frame.Position = new Vector3(m_space.Width*0.53f, m_space.Height*0.566f, 0);
            frame.Depth2D = 0.45f;

            Animation animation = new Animation();
            animation.SetupAnimation(m_content, "Textures/Gallery/frame");
            frame.Sprite.AddAnimation("BASE",animation);
            frame.Sprite.ChangeAnimation("BASE");

            AddNodeObjectToChildren(frame);
        }

        /// <summary>
        /// Takes the marker out of the global shader list only if it was put there, so it stops
        /// marking once the node is gone.
        /// </summary>
        public override void AfterRemove()
        {
            if (IsHighlighted)
            {
                ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_markingShader);
            }
            base.AfterRemove();
        }

        /// <summary>
        /// Sums the profile completion of all parts. Only a total of three times the part count,
        /// for example 18 for 6 parts, marks the painting cleared and adds the overlay.
        /// m_completion is not reset here, so a second call adds onto the first total.
        /// </summary>
        public void SetupPaintingToProfile(int paintingIndex)
        {
            for (int i = 0; i < m_nrOfParts; i++)
            {
                PaintingPartData partData = Profile.GetPartData(paintingIndex, i);
                m_completion += partData.Completion;
                m_parts[i].SetupToData(partData);
            }
            if(m_completion == m_nrOfParts*3)
            {
                InitOverlay();
                m_isCleared = true;
            }
        }

        /// <summary>
        /// Adds yellow glowing lights and seven leaves at fixed spots relative to the painting.
        /// Four leaves start at y 30 with a random x in [250, 350), and three start at y 100 with a
        /// random x in [10, 90).
        /// </summary>
        public virtual void InitOverlay()
        {
            Glowing_lights lights = new Glowing_lights();
            lights.InitWithContent(m_content);
            lights.Position = new Vector3(220,110,0);
            lights.Depth2D = 0.31f;
            lights.Sprite.Color = Color.Yellow;
            AddNodeObjectToChildren(lights);

            for (int i = 0; i < 4; i++)
            {
                Leaf l1 = new Leaf();
                l1.InitWithContent(m_content);
                l1.XMin = 250;
                l1.XMax = 350;
               
                l1.Position = new Vector3((float)(ManagerManager.Random.NextDouble()*100 )+250, 30, 0);
                l1.Depth2D = 0.31f;
                l1.YStart = 30;
                l1.YLimit = 200;
                AddNodeObjectToChildren(l1);
            }

            for (int i = 0; i < 3; i++)
            {
                Leaf l1 = new Leaf();
                l1.InitWithContent(m_content);
                l1.XMin = 10;
                l1.XMax = 80;

                l1.Position = new Vector3((float)(ManagerManager.Random.NextDouble() * 80) + 10, 100, 0);
                l1.Depth2D = 0.11f;
                l1.YStart = 100;
                l1.YLimit = 200;
                l1.Depth2D = 0.31f;
                AddNodeObjectToChildren(l1);
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Runs every frame, highlighted or not, and truncates the translation to whole pixels.
            // This keeps the marked area on the painting as it moves.
            m_space.Location = new Point(((int)GlobalMatrix.Translation.X), ((int)GlobalMatrix.Translation.Y));
            m_markingShader.AreaToMark = m_space;
            base.Update(gameTime);
        }

        public virtual void Highlight()
        {
            // Puts the marker first in the shader list and sets its area at once, so the first
            // frame marks the right place.
            ManagerManager.GraphicsManager.PostProcessShaders.Insert(0,m_markingShader);
            m_space.Location = new Point(((int)GlobalMatrix.Translation.X), ((int)GlobalMatrix.Translation.Y));
            m_markingShader.AreaToMark = m_space;

            m_isHighlighted = true;
        }

        public virtual void DeHighlight()
        {
            // A failure to remove is swallowed, so the painting always ends up not highlighted.
            try
            {
                ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_markingShader);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
            m_isHighlighted = false;
        }

        public virtual void Select()
        {
            m_isSelected = true;
            DeHighlight();
            m_parts[m_currentSelectedIndex].Highlight();
        }

        public virtual void DeSelect()
        {
            m_isSelected = false;
            Highlight();
            m_parts[m_currentSelectedIndex].DeHighlight();
        }

        public virtual void EnterPressed()
        {
            if (m_isSelected)
            {
                // Records the chosen part in Profile before the part handles the press.
                Profile.CurrentLevelPartIndex = m_currentSelectedIndex;
                m_parts[m_currentSelectedIndex].EnterPressed();
            }
            else
            {
                Select();
            }
        }

        public virtual void BackPressed()
        {
            m_isSelected = false;
            m_parts[m_currentSelectedIndex].DeHighlight();
            Highlight();
        }

        /// <summary>
        /// Right and left jump by nrOfRows, which is one column, keeping the row. With 6 parts in 2
        /// rows, index 1 goes to 3, while index 4 stays put because 6 is out of range.
        /// </summary>
        public virtual void RightPressed()
        {
            if (m_currentSelectedIndex + m_nrOfRows < m_nrOfParts)
            {
                SwitchPainting(m_currentSelectedIndex,m_currentSelectedIndex + m_nrOfRows);
            }
        }

        public virtual void LeftPressed()
        {
            if (m_currentSelectedIndex - m_nrOfRows >= 0)
            {
                SwitchPainting(m_currentSelectedIndex, m_currentSelectedIndex - m_nrOfRows);
            }
        }

        /// <summary>
        /// Up and down step by one index, so at the end of a column they continue into the
        /// neighbouring column. With 2 rows, up from index 2 lands on index 1.
        /// </summary>
        public virtual void UpPressed()
        {
            if(m_currentSelectedIndex-1>=0)
            {
                SwitchPainting(m_currentSelectedIndex, m_currentSelectedIndex - 1);
            }
        }

        public virtual void DownPressed()
        {
            if (m_currentSelectedIndex + 1 < m_nrOfParts)
            {
                SwitchPainting(m_currentSelectedIndex, m_currentSelectedIndex+1);
            }
        }

        /// <summary>
        /// No range checks are done here; callers pass only indices they have already bounded.
        /// </summary>
        public void SwitchPainting(int oldIndex, int newIndex)
        {
            m_parts[oldIndex].DeHighlight();
            m_currentSelectedIndex = newIndex;
            m_parts[newIndex].Highlight();
        }

        /// <summary>
        /// Example: a space 300 wide on a 1200-wide viewport gives X = Position.X - 300*(1 -
        /// 0.25)*0.5 = Position.X - 112.5. Y follows the same form with heights.
        /// </summary>
        public Vector2 GetCentroid()
        {
            return new Vector2((Position.X - m_space.Width * ((1f - (float)m_space.Width / (float)ManagerManager.GameManager.GraphicsDevice.Viewport.Width) * 0.5f)),
                                Position.Y - (m_space.Height) * ((1f - (float)m_space.Height/(float)ManagerManager.GameManager.GraphicsDevice.Viewport.Height) * 0.5f));
        }

        public Vector2 GetCenter()
        {
            return new Vector2((Position.X + (m_space.Width * 0.5f)),(Position.Y + (m_space.Height * 0.5f))); 
        }
    }
}
