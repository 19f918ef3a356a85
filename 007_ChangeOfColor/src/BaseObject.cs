/*
 * Combines a sprite and a Farseer body into a game object whose sprite size is a fraction of the
 * viewport, whose collision shape is built from that sprite, and which is pushed every frame by a
 * stored color force. Setup runs in steps: a sprite is created or sized (constructor, Init,
 * SetupSprite or SetupBaseSprite), SetupEffects builds a splash shader for that sprite, and
 * InitAsCustomShape then builds the body and geometry from the sprite's current size. Update
 * handles bounds removal, the force and a speed-based danger flag, and OnCollision plays an impact
 * sound for fast hits.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using MiveFen;
using MiveFen.Graphics;
using MiveFen.GameObjects;

using MiveFen_Physics2D;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;

namespace ChangeOfColor
{
    public class BaseObject : MiveFen_Basic2DPhysicsObject
    {
        /// <summary>
        /// Fractions of the viewport size; e.g. 0.1 on an 800-pixel-wide viewport gives an 80-pixel
        /// sprite.
        /// </summary>
        private float m_spriteWidthModifier = 1f;
        private float m_spriteHeightModifier = 1f;

        /// <summary>
        /// ApplySplash does nothing while this is null.
        /// </summary>
        private SplashShader m_splashShader;

        /// <summary>
        /// Applied as a force on every frame the body is enabled, so it acts like a per-object
        /// gravity.
        /// </summary>
        private Vector2 m_colorForce = Vector2.Zero;

        private bool m_isSquare;

        /// <summary>
        /// None until InitAsCustomShape runs, and passing None there throws.
        /// </summary>
        private BodyType m_bodyType = BodyType.None;
        /// <summary>
        /// Fractions of the sprite size used for the physics shape, set only by InitAsCustomShape.
        /// </summary>
        private float m_bodyWidthModifier = 1f;
        private float m_bodyHeightModifier = 1f;
        private float m_mass = 1f;
        private bool m_isStatic;

        private float m_friction;

        /// <summary>
        /// Remembers whether the body was enabled on the previous update, so leftover forces are
        /// cleared once when it becomes enabled again.
        /// </summary>
        private bool m_wasEnabled;

        /// <summary>
        /// Stored so it can be set before the geometry exists and copied onto it by
        /// InitAsCustomShape.
        /// </summary>
        private int m_collisionGroup;

        /// <summary>
        /// Recomputed from speed on every enabled frame, so an outside write lasts only until the
        /// next Update.
        /// </summary>
        private bool m_isDangerous;

        #region Public accessors

        public SplashShader SplashShader 
        {
            get { return m_splashShader; }
            set { m_splashShader = value; }
        }

        public float SpriteWidthModifier
        {
            get { return m_spriteWidthModifier; }
            set 
            {
                m_spriteWidthModifier = value;
                // The sprite is resized at once from the current viewport and truncated to whole
                // pixels.
                this.Sprite.Width = (int)((ManagerManager.GameManager as Game).GraphicsDevice.Viewport.Width * value);
            }
        }

        public float SpriteHeightModifier
        {
            get { return m_spriteHeightModifier; }
            set
            {
                m_spriteHeightModifier = value;
                this.Sprite.Height = (int)((ManagerManager.GameManager as Game).GraphicsDevice.Viewport.Height * value);
            }
        }

        public bool IsSquare
        {
            get { return m_isSquare; }
            set { m_isSquare = value; }
        }

        public Vector2 ColorForce
        {
            get { return m_colorForce; }
            set { m_colorForce = value; }
        }

        public BodyType BodyType
        {
            get { return m_bodyType; }
            set { m_bodyType = value; }
        }

        public bool IsStatic
        {
            get { return m_isStatic; }
            set 
            { 
                m_isStatic = value; 
                // Writes through to the body, so a body must already exist from InitAsCustomShape.
                this.Body.IsStatic = value;
            }
        }

        public float BodyWidthModifier
        {
            get { return m_bodyWidthModifier; }
        }

        public float BodyHeightModifier
        {
            get { return m_bodyHeightModifier; }
        }

        public float Mass
        {
            get { return m_mass; }
            set { m_mass = value; }
        }

        public float Friction
        {
            get { return m_friction; }
            set
            {
                m_friction = value;

                // Before the geometry exists, only the stored value changes.
                if (this.Geomatry != null)
                {
                    this.Geomatry.FrictionCoefficient = value;
                }
            }
        }

        public int CollisionGroup
        {
            get { return m_collisionGroup; }
            set
            {
                m_collisionGroup = value;

                // Before the geometry exists the value is only stored; InitAsCustomShape copies it
                // on.
                if (this.Geomatry != null)
                {
                    this.Geomatry.CollisionGroup = value;
                }
            }
        }

        public bool IsDangerous
        {
            get { return m_isDangerous; }
            set { m_isDangerous = value; }
        }

        #endregion

        //
        //  Constructors
        //

        public BaseObject(float widthMod, float heightMod)
        {
            m_spriteWidthModifier = widthMod;
            m_spriteHeightModifier = heightMod;

            // The sprite size comes from the viewport; e.g. 800x600 with modifiers 0.1 and 0.2
            // gives 80x120.
            this.Sprite = new MiveFen_Sprite(0, 0, (int)((ManagerManager.GameManager as Game).GraphicsDevice.Viewport.Width * widthMod), (int)((ManagerManager.GameManager as Game).GraphicsDevice.Viewport.Height * heightMod));

            this.SplashShader = new SplashShader(this.Sprite);
        }

        public BaseObject()
        {
        }

        //
        //  Init
        //

        public override void Init()
        {
            // Replaces any sprite with an empty zero-size one, which SetupSprite or
            // SetupBaseSprite must size before a body is built from it.
            this.Sprite = new MiveFen_Sprite(0, 0, 0, 0);
        }

        public virtual void SetupSprite(float widthMod, float heightMod)
        {
            m_spriteWidthModifier = widthMod;
            m_spriteHeightModifier = heightMod;

            this.Sprite.Width = (int)((ManagerManager.GameManager as Game).GraphicsDevice.Viewport.Width * widthMod);
            this.Sprite.Height = (int)((ManagerManager.GameManager as Game).GraphicsDevice.Viewport.Height * heightMod);
        }

        public virtual void SetupEffects()
        {
            // Builds the shader from whatever sprite is current, so call it after the final sprite
            // is in place.
            this.SplashShader = new SplashShader(this.Sprite);
        }

        public virtual void SetupBaseSprite()
        {
            // A fixed 50x50 sprite placed at -25,-25, half its size; it ignores the viewport
            // modifiers.
            this.Sprite = new MiveFen_Sprite(-25, -25, 50, 50);

            // GRAY becomes the active animation; BOX and BALL are only registered for later
            // ChangeAnimation calls.
            Animation gray = new Animation();
            gray.SetupAnimation("Content", "Textures/Objects/gray_tile", 100, 100);
            (this.Sprite as MiveFen_Sprite).AddAnimation("GRAY", gray);
            (this.Sprite as MiveFen_Sprite).ChangeAnimation("GRAY");

            Animation box = new Animation();
            box.SetupAnimation("Content", "Textures/Objects/box", 526, 526);
            (this.Sprite as MiveFen_Sprite).AddAnimation("BOX", box);

            Animation ball = new Animation();
            ball.SetupAnimation("Content", "Textures/Objects/ball", 526, 526);
            (this.Sprite as MiveFen_Sprite).AddAnimation("BALL", ball);
        }

        /// <summary>
        /// Builds the shape from the sprite's current size scaled by the body modifiers, then
        /// applies settings shared by every shape. The sprite must be sized first, and for Custom
        /// the current animation's sprite sheet supplies the outline.
        /// </summary>
        public virtual void InitAsCustomShape(PhysicsSimulator physics, BodyType type, float widthModifier, float heightModifier, float mass, bool isStatic)
        {
            if (type == BodyType.None)
            {
                ManagerManager.LogManager.Log("Error: Tried to init object as NONE type. Why do that?");
                throw new Exception("Tried to initiate basicObject to NONE");
            }

            m_bodyType = type;
            m_bodyWidthModifier = widthModifier;
            m_bodyHeightModifier = heightModifier;
            m_mass = mass;

            // e.g. an 80-pixel sprite with a width modifier of 0.9 gives a body 72 units wide.
            float width = this.Sprite.Width * m_bodyWidthModifier;
            float height = this.Sprite.Height * m_bodyHeightModifier;

            switch (m_bodyType)
            {
                case BodyType.Rectangle:
                    InitAsRectangle(physics, width, height, mass);
                    break;

                case BodyType.Circle:
                    // Circle takes only the width; the height is not used here.
                    InitAsCircle(physics, width, mass, 32);
                    break;

                case BodyType.Ellipse:
                    InitAsEllipse(physics, width, height, mass, 32);
                    break;

                case BodyType.Custom:
                    // Reads every texel of the sprite sheet into a 32-bit array so a polygon
                    // outline can be traced from it.
                    uint[] data = new uint[this.Sprite.CurrentAnimation.SpriteSheet.Width * this.Sprite.CurrentAnimation.SpriteSheet.Height];
                    this.Sprite.CurrentAnimation.SpriteSheet.GetData<uint>(data);
                    Vertices vertices = Vertices.CreatePolygon(data, this.Sprite.CurrentAnimation.SpriteSheet.Width, this.Sprite.CurrentAnimation.SpriteSheet.Height);

                    // Scaling:
                    Vector2 scaleVec = new Vector2(this.Sprite.CurrentAnimation.SpriteSheet.Width, this.Sprite.CurrentAnimation.SpriteSheet.Height);
                    // Maps sheet pixels to body units; e.g. a 526-pixel sheet on a 50-unit body
                    // scales by about 0.095.
                    scaleVec.X = width / scaleVec.X;
                    scaleVec.Y = height / scaleVec.Y;

                    vertices.Scale(ref scaleVec);
                    vertices.GetCentroid();

                    // Setting to polygon
                    InitAsPolygon(physics, vertices, mass, 0.0f);
                    break;
            }

            // Runs for every shape, so it relies on the switch having created Body and Geomatry.
            this.Body.MinimumVelocity = 5f;
            this.Body.IsAutoIdle = true;
            this.Body.IsStatic = isStatic;
            this.IsStatic = isStatic;
            // Static bodies also ignore gravity.
            this.Body.IgnoreGravity = isStatic;
            // Zero restitution keeps collisions from bouncing.
            this.Geomatry.RestitutionCoefficient = 0f;
            this.Geomatry.CollisionGroup = m_collisionGroup;

            // Lets collision code get from a Geom back to its game object, as the ColorBall check
            // in OnCollision does.
            this.Body.Tag = this;
            // Doubling inertia halves the angular acceleration from any torque, so objects spin
            // less readily.
            this.Body.MomentOfInertia *= 2;
            // AfterRemove detaches this handler again.
            this.Geomatry.OnCollision += new CollisionEventHandler(OnCollision);
        }

        //
        //  Update
        //

        public override void Update(GameTime gameTime)
        {
            if (this.Body != null)
            {
                if (this.Body.Enabled)
                {
                    // The scene is read as a LevelScene without a null check, so an enabled body
                    // expects a LevelScene to be active.
                    LevelScene lScene = ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene;

                    // Going below LowerBounds or above UpperBounds in Y marks the object for
                    // removal.
                    if (lScene.CheckOutOfBound)
                    {
                        // Check bounds
                        if (this.Body.Position.Y > lScene.LowerBounds)
                            OnOutOfBounds();
                        else if (this.Body.Position.Y < lScene.UpperBounds)
                            OnOutOfBounds();
                    }

                    if (!m_wasEnabled)
                    {
                        // On the first enabled frame after being disabled, leftover force, impulse
                        // and torque are cleared before the color force is applied.
                        m_wasEnabled = true;

                        this.Body.ClearForce();
                        this.Body.ClearImpulse();
                        this.Body.ClearTorque();
                    }

                    this.Body.ApplyForce(m_colorForce);

                    // e.g. velocity (400, 400) has length about 566 and marks the object
                    // dangerous; (300, 300) at about 424 does not.
                    if (this.Body.LinearVelocity.Length() > 500f)
                    {
                        m_isDangerous = true;
                    }
                    else
                    {
                        m_isDangerous = false;
                    }
                }
                else 
                {
                    m_wasEnabled = false;
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Farseer collision callback: false cancels the contact, true lets it resolve. Contacts
        /// with a ColorBall are cancelled.
        /// </summary>
        public virtual bool OnCollision(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Body.Tag as ColorBall != null)
                return false;

            // When both velocity components differ by less than 200 the hit is too soft for a
            // sound; e.g. (300, 0) against (150, 0) returns here.
            if (MathHelper.Distance(g1.Body.LinearVelocity.X, g2.Body.LinearVelocity.X) < 200f &&
                MathHelper.Distance(g1.Body.LinearVelocity.Y, g2.Body.LinearVelocity.Y) < 200f)
                return true;

            float g1Vel = g1.Body.LinearVelocity.Length();
            float g2Vel = g2.Body.LinearVelocity.Length();

            // Only this object's speed drives the sound; e.g. 300 against a still body plays the
            // cue with ObjectVelocity 0.5 (300 / 600).
            if (g1Vel > 150f)
            {
                try
                {
                    Cue cue = ManagerManager.SoundManager.GetCue("ObjectHitObject");
                    cue.SetVariable("ObjectVelocity", g1Vel / 600f);
                    cue.Play();
                }
                catch (Exception exception)
                {
                    // Sound errors are caught and dropped so the contact is still accepted.
                    string exceptionString = exception.Message;
                }
            }

            return true;
        }

        public virtual void ApplySplash(Vector2 atPosition, float length, float strength, Microsoft.Xna.Framework.Color color)
        {
            if (m_splashShader != null)
            {
                m_splashShader.AtPosition = atPosition;
                m_splashShader.Length = length;
                m_splashShader.Strength = strength;
                m_splashShader.Color = color;

                m_splashShader.Draw(this.Sprite);
            }
        }

        public virtual void OnOutOfBounds()
        {
            // Only sets the Remove flag; overrides can react differently.
            this.Remove = true;
        }

        public override void AfterRemove()
        {
            try
            {
                // A new delegate for the same method and instance compares equal, so this detaches
                // the handler added in InitAsCustomShape; any exception here is discarded.
                this.Geomatry.OnCollision -= new CollisionEventHandler(OnCollision);
            }
            catch (Exception exception)
            {
                string exceptionString = exception.Message;
            }
            
            base.AfterRemove();
        }

        public virtual void Reset()
        {
        }

        public virtual void SwitchLeftRightPolarity()
        {
            // Only horizontal motion is reversed, and an impulse of 2.5 times it overshoots past
            // zero; e.g. X velocity 100 with mass 1 ends at 100 - 250 = -150.
            Vector2 direction = this.Body.LinearVelocity;
            direction.Y = 0f;

            this.Body.ApplyImpulse(-direction * 2.5f);
        }
    }
}
