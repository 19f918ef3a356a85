/*
 * A selectable piece of a painting on the world map: its sprite is drawn through a
 * ColorExtractor_Small shader, and it owns a MarkerPostProcess that marks its on-screen box while
 * highlighted. Highlight and DeHighlight add and remove that marker from the global post-process
 * list, Update keeps its rectangle on the sprite's current drawing box, and EnterPressed loads the
 * scene given by ToSceneIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using MiveFen;
using MiveFen.GameObjects;
using MiveFen.Graphics;

namespace ChangeOfColor
{
    public class PaintingPart : MiveFen_2D_Object
    {
        /// <summary>
        /// Scene loaded by EnterPressed; 2 unless set.
        /// </summary>
        private int m_toSceneIndex = 2;

        private bool m_isSelected;
        private MarkerPostProcess m_markingShader;

        public int ToSceneIndex
        {
            get { return m_toSceneIndex; }
            set { m_toSceneIndex = value; }
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
        }

        public PaintingPart(string textureName, string content, ColorExtractor_Small shader)
        {
            Animation animation = new Animation();
            animation.SetupAnimation(content, textureName);

            this.Sprite = new MiveFen_Sprite();
            this.Sprite.AddAnimation("BASE", animation);
            this.Sprite.ChangeAnimation("BASE");

            // Tint starts as all zero until SetupToData stores the limits.
            this.Sprite.Color = new Microsoft.Xna.Framework.Color(0, 0, 0, 0);
            this.Sprite.SetShader(shader);

            m_markingShader = new MarkerPostProcess(this.Sprite.DrawingBox);
            m_markingShader.Color = Color.LightBlue;
        }

        public void SetupToData(PaintingPartData data)
        {
            Microsoft.Xna.Framework.Color color = Microsoft.Xna.Framework.Color.White;
            // Each limit, expected in 0..1, becomes a byte channel of the tint, truncated; e.g.
            // RedLimit 0.5 gives 127, and BlackLimit goes into alpha.
            color.R = (byte)(255f * data.RedLimit);
            color.G = (byte)(255f * data.GreenLimit);
            color.B = (byte)(255f * data.BlueLimt);
            color.A = (byte)(255f * data.BlackLimit);
            this.Sprite.Color = color;
        }

        public override void Update(GameTime gameTime)
        {
            Rectangle rect = this.Sprite.DrawingBox;
            // Kept in step every frame so the marker follows the sprite if it moves.
            m_markingShader.AreaToMark = rect;

            base.Update(gameTime);
        }

        #region Things called from inside

        public virtual void Highlight()
        {
            ManagerManager.GraphicsManager.PostProcessShaders.Insert(0, m_markingShader);
        }

        public virtual void DeHighlight()
        {
            try
            {
                ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_markingShader);
            }
            catch (Exception exception)
            {
                string exceptionString = exception.Message;
            }
        }

        public virtual void EnterPressed()
        {
            (ManagerManager.GameManager.SceneHandler as SceneHandler).LoadScene(m_toSceneIndex);
        }

        public override void AfterRemove()
        {
            try
            {
                // Detaches the marker so it stops drawing once the part is gone; any failure is
                // discarded.
                ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_markingShader);
            }
            catch (Exception exception)
            {
                string exceptionString = exception.Message;
            }
            base.AfterRemove();
        }

        #endregion
    }
}
