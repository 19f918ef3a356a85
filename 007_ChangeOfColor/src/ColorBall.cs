/*
 * Defines a small circular physics ball whose color decides what happens when it strikes another
 * object in the level. Init builds a sprite sized from the viewport height, and InitAsCustomShape
 * gives the ball circle geometry tagged with the ball itself. While Thrown is set, each Update
 * subscribes OnCollision and removes the ball once it leaves the level's vertical bounds. On a hit
 * with an object the LevelScene knows, OnCollision marks the ball removed and unsubscribes, and
 * ApplyHitEffect paints a splash and applies one color-specific effect. AfterRemove detaches the
 * handler again before base cleanup.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using MiveFen_Physics2D;
using MiveFen.Graphics;
using MiveFen;

namespace ChangeOfColor
{
    public class ColorBall:MiveFen_Basic2DPhysicsObject
    {
        #region Indirect Properties

        /// <summary>
        /// While false, Update skips both the collision subscription and the out-of-bounds check.
        /// </summary>
        private bool m_thrown = false;
        public bool Thrown
        {
            get { return m_thrown; }
            set { m_thrown = value; }
        }
        /// <summary>
        /// Starts as Blue and changes only through SetColor; ApplyHitEffect compares it against
        /// five fixed colors to choose an effect.
        /// </summary>
        private Color m_color = Color.Blue;
        public Color Color
        {
            get { return m_color; }
        }


        #endregion

        public override void Init()
        {
            // The sprite side is 2% of the viewport height, so a 720-pixel-high viewport gives 14
            // pixels (14.4 truncated).
            Sprite = new MiveFen_Sprite(0, 0, (int)(ManagerManager.GameManager.GraphicsDevice.Viewport.Height * 0.02f), (int)(ManagerManager.GameManager.GraphicsDevice.Viewport.Height * 0.02f));
            Animation a = new Animation();
            a.SetupAnimation("AlexContent", "white_ball", 128, 128, 1, 0, false);
            Sprite.AddAnimation("BASE", a);
            Sprite.ChangeAnimation("BASE");
            Depth2D = 0.51f;
        }
        public override void InitAsCustomShape(FarseerGames.FarseerPhysics.PhysicsSimulator physics)
        {
            base.InitAsCustomShape(physics);
            // The radius is half the sprite height, so a 14-pixel sprite gives a radius of 7.
            InitAsCircle(physics, Sprite.Height * 0.5f, 0.5f, 8);            
            // In Farseer, geometries that share a non-zero collision group do not collide with
            // each other, so balls pass through one another. The goal uses group 100, so balls
            // still reach it.
            Geomatry.CollisionGroup = 99;
            // The tag lets Goal.OnCollision recognise the ball through g2.Tag.
            Geomatry.Tag = this;
        }
        public override void Update(GameTime gameTime)
        {
            if (Thrown)
            {
                Geomatry.OnCollision += new FarseerGames.FarseerPhysics.Collisions.CollisionEventHandler(OnCollision);
                LevelScene l = ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene;
                if (l.CheckOutOfBound)
                {
                    // The lower check reads the physics body's position, while the upper check
                    // reads the object's Position.
                    if (Body.Position.Y > l.LowerBounds || Position.Y < l.UpperBounds)
                    {
                        Remove = true;
                    }
                }
            }
            base.Update(gameTime);
        }
        public virtual void SetColor(Color color)
        {
            // The color both tints the sprite and sets the effect used on impact.
            Sprite.Color = color;
            m_color = color;
        }
        public virtual bool OnCollision(FarseerGames.FarseerPhysics.Collisions.Geom g1, FarseerGames.FarseerPhysics.Collisions.Geom g2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            if (!Remove)
            {
                // In Farseer, returning false from a collision handler cancels the contact
                // response, so the ball passes through a body tagged Alex.
                if (g2.Body.Tag is Alex)
                    return false;

                // Only geometries that the current LevelScene maps to an object count as hits;
                // anything else returns false and is ignored.
                MiveFen_Basic2DPhysicsObject p = (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).GetObjectWithGeom(g2);
                if (p != null)
                {
                    // Remove is set before the handler is detached so any further contacts
                    // reported for this ball fail the !Remove guard.
                    Remove = true;
                    Geomatry.OnCollision -= new FarseerGames.FarseerPhysics.Collisions.CollisionEventHandler(OnCollision);
                    return ApplyHitEffect(p);
                }
            }
            return false;
        }
        public override void AfterRemove()
        {
            // Detaching runs inside a catch that discards any exception, so base.AfterRemove is
            // always reached.
            try
            {
                if (Geomatry != null)
                    Geomatry.OnCollision -= new FarseerGames.FarseerPhysics.Collisions.CollisionEventHandler(OnCollision);
            }

            catch (Exception e) { string s = e.Message; }
            base.AfterRemove();
        }
        public virtual bool ApplyHitEffect(MiveFen_Basic2DPhysicsObject obj)
        {            
            // Let's calulcate where the ball hit
            Vector3 relativePosition = this.Position - obj.Position;
            // Rotating by the negative of the target's rotation puts the hit point in the target's
            // unrotated frame. For a target turned 90 degrees, a ball at (0, 10) relative maps to
            // (10, 0).
            Matrix m = Matrix.CreateRotationZ(-MathHelper.ToRadians(obj.Rotation2D));
            Vector3 localPosition = Vector3.Transform(relativePosition, m);
            // The half-size shift moves the origin from the sprite center to its top-left corner.
            // For example, a 100×50 sprite with local (10, 0) gives (60, 25).
            Vector3 hitLocation = new Vector3(obj.Sprite.Width * 0.5f, obj.Sprite.Height * 0.5f, 0) + localPosition;

            // Change color at hit location
            BaseObject b = obj as BaseObject;

            b.ApplySplash(new Vector2(hitLocation.X, hitLocation.Y), 
                20, 0.8f, m_color);
                          
            // Red subtracts half of gravity from the target's ColorForce and blue adds it. Yellow
            // and green apply a radial effect around the ball, and black binds the target. Any
            // other color gives only the splash.
            Remove = true;

            // Add the effect of the objects
            if (m_color == Color.Red)
            {
                (obj as BaseObject).ColorForce -= (Physics.Gravity * 0.5f);
                ManagerManager.SoundManager.GetCue("BallSquish").Play();
            }
            else if (m_color == Color.Blue)
            {
                (obj as BaseObject).ColorForce += (Physics.Gravity * 0.5f);
                ManagerManager.SoundManager.GetCue("BallThump").Play();
            }
            else if (m_color == Color.Yellow)
            {
                (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).ApplyImplosionEffect(Body.Position, ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.2f, 50000f);
                // The implosion radius is 20% of the viewport width, e.g. 256 pixels at 1280,
                // centered on the ball's body.
                ManagerManager.SoundManager.GetCue("BallImplosion").Play();
            }
            else if (m_color == Color.Green)
            {
                (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).ApplyExplosionEvent(
                    Geomatry.Position, ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.2f, 100000f);
                // The explosion uses the same radius but twice the implosion's strength, and is
                // centered on the ball's geometry.
                ManagerManager.SoundManager.GetCue("BallExplosion").Play();
            }
            else if (m_color == Color.Black)
            {
                // Bind it!
                Vector2 anchorPoint = new Vector2(localPosition.X, localPosition.Y);
                (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).ApplyBinder(b, anchorPoint);
            }
            // The black binder anchors at localPosition, which is center-relative, not at the
            // corner-based hitLocation used for the splash. Returning false makes OnCollision
            // cancel the contact response for every hit.
            return false;
        }
    }
}
