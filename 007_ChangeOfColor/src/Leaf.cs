/*
 * Animated leaf that falls straight down at a speed drawn once per leaf from ManagerManager.Random
 * and, after passing YLimit, jumps back to YStart at a random X between XMin and XMax.
 */
using System;
using MiveFen;
using MiveFen.GameObjects;
using MiveFen.Graphics;
using Microsoft.Xna.Framework;
using MiveFen.Managers;

namespace ChangeOfColor
{
    public class Leaf : MiveFen_2D_Object
    {
        #region VARIABLES
        private float m_yStart, m_yLimit = 200f, m_xMin, m_xMax = 100f, m_speed = ManagerManager.Random.Next(15, 25);

        #endregion

        #region PROPERTIES
        public float YStart { get { return m_yStart; } set { m_yStart = value; } }
        public float YLimit { get { return m_yLimit; } set { m_yLimit = value; } }
        public float XMin { get { return m_xMin; } set { m_xMin = value; } }
        public float XMax { get { return m_xMax; } set { m_xMax = value; } }
        #endregion

        #region PUBLIC
        public virtual void InitWithContent(string content)
        {
            Sprite = new MiveFen_Sprite(0, 0, 50, 40);

            Animation anim = new Animation();
            anim.SetupAnimation(content,
                "Textures/Backgrounds/leaf",
                160,
                120,
                80,
                15,
                true);
            // A random starting frame keeps leaves created together from showing the same frame.
            anim.CurrentFrame = ManagerManager.Random.Next(0, 80);
            Sprite.AddAnimation("BASE", anim);
            Sprite.ChangeAnimation("BASE");
        }

        public override void Update(GameTime gameTime)
        {
            Position += Vector3.UnitY * m_speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Position.Y > YLimit)
                Position = new Vector3((float)(ManagerManager.Random.NextDouble() * (XMax - XMin)) + XMin, m_yStart, 0.0f);
            base.Update(gameTime);
        }
        #endregion
    }
}
