/*
 * Trail_2D spawns copies of a target's look at fixed intervals and keeps them as its own children.
 * Each Update adds elapsed time to a timer; once more than Intervall seconds have passed and fewer
 * than NrOfTrailParts children exist, it builds a segment whose sprite either snapshots the
 * target's current animation or uses CustomAnimation. It then records the target's world position
 * in the segment and resets the timer. Segments keep that world position and flag themselves for
 * removal when their lifetime ends, which makes room for new ones.
 */
using System;
using System.Linq;
using MiveFen.GameObjects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MiveFen.Graphics
{
    /// <summary>
    ///  A 2D trail
    /// </summary>
    public class Trail_2D : MiveFen_Node
    {
        private MiveFen_Node m_target = null;
        private Animation m_customAnimation = new Animation();
        private bool m_takeAnimationFromTarget = false;
        private int m_nrOfTrailParts = 5;
        private double m_intervall = 0.1;
        private double m_trailSegmentLifeTime = 1;

        /// <summary>
        /// Seconds since the last spawn; it keeps growing while the child limit is reached, so a
        /// segment appears on the first Update after a slot frees.
        /// </summary>
        private double m_timer = 0;
        private bool m_shouldFadeOut = false;

        #region getters and setters


        public MiveFen_Node Target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        public Animation CustomAnimation
        {
            get { return m_customAnimation; }
            set { m_customAnimation = value; }
        }

        public bool TakeAnimationFromTarget
        {
            get { return m_takeAnimationFromTarget; }
            set { m_takeAnimationFromTarget = value; }
        }

        public int NrOfTrailParts
        {
            get { return m_nrOfTrailParts; }
            set { m_nrOfTrailParts = value; }
        }

        public double TrailSegmentLifeTime
        {
            get { return m_trailSegmentLifeTime; }
            set { m_trailSegmentLifeTime = value; }
        }

        public double Intervall
        {
            get { return m_intervall; }
            set { m_intervall = value; }
        }

        public bool ShouldFadeOut
        {
            get { return m_shouldFadeOut; }
            set { m_shouldFadeOut = value; }
        }

        #endregion

        public Trail_2D(MiveFen_Node target)
            : base()
        {
            this.m_target = target;
        }

        public override void Init()
        {
            Type = "Trail_2D";
        }

        public override void Update(GameTime gameTime)
        {
            m_timer += gameTime.ElapsedGameTime.TotalSeconds;

            // Example: Intervall 0.1, five parts and a 1-second lifetime spawn a segment about
            // every 0.1 seconds until five exist, then wait until the oldest expires.
            if (m_timer > m_intervall && NrOfChildren < m_nrOfTrailParts)
            {
                Trail_2D_Segment newSegment = AddSegment();

                //should it take its animation from target
                if (m_takeAnimationFromTarget)
                {
                    // This cast throws InvalidCastException when TakeAnimationFromTarget is set
                    // and the target is not a MiveFen_2D_Object.
                    MiveFen_2D_Object objTarget = (MiveFen_2D_Object)m_target;
                    newSegment.Sprite = new MiveFen_Sprite(0, 0, objTarget.Sprite.Width, objTarget.Sprite.Height);
                    // Stores a copy of the target's working animation, so the segment starts on
                    // the frame the target is showing now.
                    newSegment.Sprite.AddAnimation("TARGET_ANIMATION", objTarget.Sprite.CurrentAnimation);                    
                    newSegment.Sprite.ChangeAnimation("TARGET_ANIMATION");                    
                    newSegment.Sprite.Color = objTarget.Sprite.Color;
                    // Fade and lifetime are passed on here and in the CustomAnimation branch.
                    newSegment.ShouldFadeOut = m_shouldFadeOut;
                    newSegment.MaxLifeTime = m_trailSegmentLifeTime;
                }
                else
                {
                    // CustomAnimation starts as a default Animation with no texture, so these
                    // segments' sprites draw nothing until it is set up.
                    newSegment.Sprite.AddAnimation("TARGET_ANIMATION", m_customAnimation);
                    newSegment.Sprite.ChangeAnimation("TARGET_ANIMATION");
                    newSegment.ShouldFadeOut = m_shouldFadeOut;
                    newSegment.MaxLifeTime = m_trailSegmentLifeTime;
                }

                // The target's world translation is stored; the segment converts it back to local
                // coordinates each update, so it stays put while the trail's parent moves.
                newSegment.GlobalPosition = m_target.GlobalMatrix.Translation;

                AddNodeObjectToChildren(newSegment);
                m_timer = 0;
            }
            
            base.Update(gameTime);
        }

        public virtual Trail_2D_Segment AddSegment()
        {
            return new Trail_2D_Segment();
        }
    }
}
