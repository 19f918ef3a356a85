/*
 * A decoration sprite that can hang from a pin joint in a Farseer physics simulator, swinging on
 * its string, and that grows into view or shrinks away over time. Initialize sizes it from a
 * requested width, creates a body and a static anchor joined by a pin joint, and gives the body a
 * random sideways push. Each Update copies the body's position and rotation onto the sprite while
 * the body is not static, then advances the grow or shrink timer. ScaleAround turns that timer
 * into the sprite's width scale through a sine curve. Without a simulator the ornament is a plain
 * sprite with no body.
 */
using System;
using Microsoft.Xna.Framework;
using Renderer;
using Particles;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using MathTools;

namespace TreeDecorator
{
    public class Ornament : Decoration
    {
        /// <summary>
        /// Gap between the anchor and the top edge of the body.
        /// </summary>
        const float STRING_DIST = 5;
        const float MAX_IMPULSE = 100;
        const float DRAG_POW = 1;
        const float ORNAMENT_SCALER = 3.0f;
        private AnimatedRenderSprite m_spr;
        
        
        private int m_iShowTimer;
        private bool m_bIsGrowing;
        private bool m_bIsShrinking;

        private Vector2 growSize;

        Body body;
        Body jointPos;
        Joint pinJoint;

        PhysicsSimulator m_simulation;
        private bool m_bDangleMode;

        public Ornament(int img, Vector2 pos, float depth, float width,
            PhysicsSimulator simulation) : base(img)
        {
            Initialize(simulation, pos, depth, width, Color.White);
        }

        /// <summary>
        /// Copies the clone's graphic id and sprite colour; position and size come from the
        /// arguments.
        /// </summary>
        public Ornament(Ornament clone, Vector2 position, float width, float depth, 
            PhysicsSimulator simulation)
            : base(clone.m_iGraphicId)
        {
            Initialize(simulation, position, depth, width, clone.m_spr.Color);
        }

        private void Initialize(PhysicsSimulator simulation, Vector2 pos, float depth, float width, Color c)
        {
            m_bDangleMode = true;
            m_simulation = simulation;
            m_spr = GraphicGrabber.GetGraphic(m_iGraphicId,
                pos, depth, 0, 0.0f);
            m_spr.Color = c;
            // growSize is the full size the ornament grows to. A negative width uses the graphic's
            // surface size divided by 3. Otherwise width sets the longer side and ScaleProportion
            // sets the other: for example, width 400 on a wider-than-tall sprite with
            // ScaleProportion 0.5 gives (400, 200).
            if (width < 0)
            {
                growSize = m_spr.GetRenderSprite().SurfaceScale / ORNAMENT_SCALER;
            }
            else if (m_spr.GetRenderSprite().SurfaceScale.X > m_spr.GetRenderSprite().SurfaceScale.Y)
            {
                growSize = new Vector2(width, width * m_spr.GetRenderSprite().ScaleProportion);
            }
            else
            {
                growSize = new Vector2(width / m_spr.GetRenderSprite().ScaleProportion, width);
            }

            // Starts at zero width, so the ornament does not show until Show makes it grow.
            m_spr.WidthScale = 0.0f;
            m_iShowTimer = 0;
            m_bIsGrowing = false;
            m_bIsShrinking = false;

            if (simulation != null)
            {
                body = BodyFactory.Instance.CreateRectangleBody(simulation,
                    growSize.X, growSize.Y, 1);
                // The body's centre sits half its height plus STRING_DIST below pos, where the
                // static anchor is placed. So the anchor and the body's top centre, the two points
                // the pin joint connects, start STRING_DIST apart.
                body.Position = pos + new Vector2(0, growSize.Y / 2 + STRING_DIST);
                jointPos = BodyFactory.Instance.CreateRectangleBody(simulation, 1.0f, 1.0f, 1);
                jointPos.Position = pos;
                jointPos.IsStatic = true;
                // Every graphic except the menu ornament gets linear drag 1; the menu ornament
                // gets no drag set here.
                if (m_iGraphicId != GraphicGrabber.MENU_ORNAMENT_INDEX)
                {
                    body.LinearDragCoefficient = 1;
                }

                pinJoint = JointFactory.Instance.CreatePinJoint(
                    simulation, jointPos, new Vector2(0, 0), body, new Vector2(0, -growSize.Y / 2));
                // A horizontal impulse from GetRand(-100, MAX_IMPULSE) starts each ornament
                // swinging by a different amount.
                Vector2 imp = new Vector2(SceneRenderer.GetRand(-100, MAX_IMPULSE), 0);
                body.ApplyImpulse(ref imp);
            }
            else
            {
                body = null;
                jointPos = null;
            }
        }

        /// <summary>
        /// Turning dangle mode off makes the body static, so Update stops copying the body's pose
        /// and the sprite can be placed directly through Position.
        /// </summary>
        public bool DangleMode
        {
            get { return m_bDangleMode; }
            set
            {
                m_bDangleMode = value;
                if (body != null)
                {
                    body.IsStatic = !value;
                }
            }
        }

        /// <summary>
        /// Disposes the joint and both bodies created in Initialize.
        /// </summary>
        public void Clear()
        {
            pinJoint.Dispose();
            body.Dispose();
            jointPos.Dispose();
        }

        public void ApplyImpulse(Vector2 imp)
        {
            body.ApplyImpulse(ref imp);
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
        }

        public AnimatedRenderSprite Sprite
        {
            get { return m_spr; }
        }


        /// <summary>
        /// Moves pos into the sprite's frame. The offset from the sprite centre is rotated by the
        /// sprite's rotation, then shifted by half the surface size so the origin is a corner. The
        /// point counts as touching when it falls between 0 and the surface width and height.
        /// </summary>
        public bool Touching(Vector2 pos)
        {
            Vector2 diff = pos - m_spr.Position;
            Vector2 tmp = new Vector2();
            VectorTools.Rotate(ref diff, m_spr.Rotation, ref tmp);
            tmp += m_spr.GetRenderSprite().SurfaceScale / 2;
            return (tmp.X >= 0 && tmp.X <= m_spr.GetRenderSprite().SurfaceScale.X &&
                tmp.Y >= 0 && tmp.Y <= m_spr.GetRenderSprite().SurfaceScale.Y);
        }

        /// <summary>
        /// Takes a point measured from the sprite's corner, recentres it, rotates it by the
        /// sprite's rotation and adds the sprite position.
        /// </summary>
        public Vector2 GetGlobalPosition(Vector2 localPos)
        {
            Vector2 diff = localPos - m_spr.GetRenderSprite().SurfaceScale / 2;
            Vector2 rot = new Vector2();
            VectorTools.Rotate(ref diff, m_spr.Rotation, ref rot);
            rot += m_spr.Position;
            return rot;
        }


        override public Vector2 GetPosition()
        {
            return Position;
        }

        /// <summary>
        /// With physics this is the static anchor the ornament hangs from; otherwise it falls back
        /// to the sprite centre.
        /// </summary>
        public Vector2 GetHangingPosition()
        {
            if (jointPos != null)
            {
                return jointPos.Position;
            }
            return m_spr.Position;
        }


        public Vector2 Position
        {
            get
            {
                return m_spr.Position;
            }
            set
            {
                m_spr.Position = value;
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            m_spr.Update(gameTime);
            // When the body is static, as with dangle mode off, the sprite stays where it was
            // placed.
            if (body != null && body.IsStatic == false)
            {
                m_spr.Position = body.Position;
                m_spr.Rotation = body.Rotation;
            }

            
            if (m_bIsGrowing)
            {
                Grow(gameTime);
            }

            if (m_bIsShrinking)
            {
                Shrink(gameTime);
            }
        }

        /// <summary>
        /// Relates growSize to the image's width. With an image 200 wide, setting 0.5 makes
        /// growSize.X 100 and growSize.Y half the image height, and the width scale is recomputed
        /// at once.
        /// </summary>
        public float Scale
        {
            get
            {
                return growSize.X / m_spr.GetRenderSprite().GetSpriteImage().Width;
            }

            set
            {
                growSize = new Vector2(
                    value*m_spr.GetRenderSprite().GetSpriteImage().Width,
                    value*m_spr.GetRenderSprite().GetSpriteImage().Height);
                ScaleAround();
            }
        }

        private void Grow(TimeTracker gameTime)
        {
            // The timer counts milliseconds up to GROW_TIME and is clamped there, so
            // IsFullyShown's exact comparison can become true.
            m_iShowTimer += gameTime.ElapsedMilli;
            if (m_iShowTimer > GROW_TIME)
            {
                m_iShowTimer = GROW_TIME;
                m_bIsGrowing = false;
            }
            ScaleAround();
        }

        private void Shrink(TimeTracker gameTime)
        {
            // Counts down and clamps at 0, the value IsFullyHidden tests for.
            m_iShowTimer -= gameTime.ElapsedMilli;
            if (m_iShowTimer < 0)
            {
                m_bIsShrinking = false;
                m_iShowTimer = 0;
            }
            ScaleAround();
        }

        /// <summary>
        /// Returns the same factor ScaleAround applies to growSize.X, without changing the sprite.
        /// </summary>
        public float GrowthScaleSize()
        {
            float t = Math.Min(1.0f, m_iShowTimer / 300.0f);
            t = (float)(Math.Sin(SINE_STOP * t) / Math.Sin(2.07f));
            return t;
        }

        public Vector2 GrowSize()
        {
            return growSize;
        }

        /// <summary>
        /// The timer maps to 0..1 over its first 300 ms, then sin(SINE_STOP * t) divided by
        /// sin(2.07) scales the full width. For example, at a timer of 150, t is 0.5 before the
        /// sine is applied. The physics body's size is not changed here.
        /// </summary>
        private void ScaleAround()
        {
            float t = Math.Min(1.0f, m_iShowTimer / 300.0f);
            t = (float)(Math.Sin(SINE_STOP * t) / Math.Sin(2.07f));
            m_spr.WidthScale = t * growSize.X;
        }

        public override bool IsFullyShown()
        {
            return m_iShowTimer == GROW_TIME;
        }

        public override bool IsFullyHidden()
        {
            return m_iShowTimer == 0;
        }

        public override void Show()
        {
            m_bIsGrowing = true;
            m_bIsShrinking = false;
            // Restarts from zero even if a shrink was under way, and the shrink flag is
            // cleared here.
            m_iShowTimer = 0;
        }

        public override void Hide()
        {
            m_bIsShrinking = true;
            // Shrinking always starts from GROW_TIME, so a full shrink runs no matter how far
            // growing had got.
            m_iShowTimer = GROW_TIME;
        }
    }
}
