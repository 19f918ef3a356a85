/*
 * Makes a static circular target that, when struck by a ColorBall of exactly its own color,
 * reports the hit to the current LevelScene and marks both itself and that ball for removal.
 * InitAsCustomShape must run before Update or any collision, because it builds the sprite, the
 * circle geometry and the body and attaches the collision handler. Each frame, Update passes the
 * object's world position to the shader. The handler is detached once on a hit and again in
 * AfterRemove.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

using MiveFen.GameObjects;
using MiveFen.Graphics;
using MiveFen;
using MiveFen_Physics2D;

namespace ChangeOfColor
{
    public class Beacon : BaseObject
    {
        private Color       m_color     = Color.White;
        private BeaconShader m_shader   = new BeaconShader();

        public Color Color
        {
            get { return m_color; }
            set { m_color = value; }
        }


        public override void Init()
        {

        }


        public virtual void InitAsCustomShape(PhysicsSimulator physics, string content, Color color)
        {
            m_color   = color;

            this.Sprite = new MiveFen_Sprite(0, 0, 50, 50);

            Animation animation = new Animation(content, "Textures/Objects/ball");
            this.Sprite.AddAnimation("BASE", animation);
            this.Sprite.ChangeAnimation("BASE");
            this.Sprite.SetShader(m_shader);
            this.Sprite.Color = m_color;

            // The radius is 2% of the viewport width, so a 1280-pixel-wide viewport gives a radius
            // of 25.6.
            float radius = ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.02f;

            this.InitAsCircle(physics, radius, 1.0f, 8);



            /** collision **/
            this.Geomatry.OnCollision   += OnCollision;
            this.Geomatry.CollisionGroup = CollisionType.Beacon;


            
            // Being static, the beacon stays where it is placed when balls touch it.
            this.Body.IsStatic = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (m_shader != null)
            {
                // The shader gets the global translation, not a local position, so parented
                // beacons are shaded where they actually appear.
                m_shader.Position = new Vector2(this.GlobalMatrix.Translation.X, this.GlobalMatrix.Translation.Y);
            }

            base.Update(gameTime);
        }


        public override bool OnCollision(Geom g1, Geom g2, ContactList contactList)
        {
            
            if (g2.Tag is ColorBall)
            {
                // Color equality compares every channel, alpha included, so a slightly different
                // tint does not count as a hit.
                if ((g2.Tag as ColorBall).Color == m_color)
                {
                    LevelScene scene = (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene);
                    scene.BeaconHit(this);

                    this.Remove = true;

                    Explode();
                    this.Body.Enabled = false;
                    (g2.Tag as ColorBall).Remove = true;
                }

                // Non-matching balls and matching ones both return false here.
                return false;
            }

            return false;
        }

        private void Explode()
        {
            this.ShouldDraw             = false;
            this.Geomatry.OnCollision  -= OnCollision;
        }

        public override void AfterRemove()
        {
            try
            {
                // The handler may already have been detached in Explode, and any exception from
                // this removal is caught and ignored.
                this.Geomatry.OnCollision -= OnCollision;
            }
            catch (Exception e)
            {
                String str = e.Message;
            }

            base.AfterRemove();
        }
    }
}
