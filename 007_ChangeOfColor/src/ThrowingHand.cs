/*
 * The throwing arm of the player character. Each Update copies the owner's flip and, outside a
 * throw, the owner's animation. Aim stores a direction and power and places a rotated arrow child
 * along the aim. ThrowingSequence is called once per frame: it picks a throw animation, releases a
 * ColorBall once at frame 10, and returns false when the animation ends. SetOwner must run before
 * Update, PickUpBall or ReleaseBall, since they all dereference the owner.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.Graphics;
using MiveFen.GameObjects;
using MiveFen;
using MiveFen_Physics2D;

namespace ChangeOfColor
{
    public class ThrowingHand : MiveFen_2D_Object
    {
        /// <summary>
        /// Set only through SetOwner; until then Update and the ball methods would dereference
        /// null.
        /// </summary>
        private Alex m_owner;
        
        private float m_maxLengthOfArm = 10f;
        private Vector3 m_basePosition = Vector3.Zero;
        private Vector3 m_offsetPosition = Vector3.Zero;
        
        private float m_ThrowingPower = 0.1f;
        /// <summary>
        /// Overwritten in Init with viewport height times 50, so this initial value never reaches a
        /// throw.
        /// </summary>
        private float m_maxThrowPower = 60f * 500;
        private Vector2 m_throwingDirection = Vector2.Zero;
        private Vector3 m_throwingSequenceStep = Vector3.Zero;
        
        /// <summary>
        /// This field initializer reads the graphics device viewport, so a hand can only be
        /// constructed once the device exists. For example, a height of 720 gives -3.6.
        /// </summary>
        private Vector3 m_ballPositionInHand = new Vector3( 0, -ManagerManager.GameManager.GraphicsDevice.Viewport.Height * 0.005f, 0f );
        
        /// <summary>
        /// While true, Aim ignores input and Update stops copying the owner's animation, so a throw
        /// animation plays to its end.
        /// </summary>
        private bool m_isThrowing = false;
        /// <summary>
        /// Makes sure ReleaseBall runs only once per throw, even if frame 10 lasts several updates.
        /// </summary>
        private bool m_hasThrown = false;
        
        private ColorBall m_ball;
        
        private MiveFen_2D_Object m_arrow;

        
        public float MaxLengthOfArm { set { m_maxLengthOfArm = value; } get { return m_maxLengthOfArm; } }
        
        public Vector3 BasePosition { set { m_basePosition = value; } get { return m_basePosition; } }
        
        public override void Init()
        {
            Sprite = new MiveFen_Sprite( 0, 0, 80, 80 );
            Sprite.SetShader( new BrushShader() );
            
            Animation walk = new Animation();
            walk.SetupAnimation( "AlexContent", "arm_walk", 100, 100, 35, 48, true );
            Sprite.AddAnimation( "WALK", walk );
            
            Animation idle = new Animation();
            idle.SetupAnimation( "AlexContent", "arm_idle", 100, 100, 71, 24, true );
            Sprite.AddAnimation( "IDLE", idle );
            
            Animation jump = new Animation();
            jump.SetupAnimation( "AlexContent", "arm_jump", 100, 100, 40, 72, false );
            Sprite.AddAnimation( "JUMP", jump );
            
            Animation throwFwd = new Animation();
            throwFwd.SetupAnimation( "AlexContent", "throw_forward", 100, 100, 20, 70, false );
            Sprite.AddAnimation( "THROW_FORWARD", throwFwd );
            
            Animation throwBkwd = new Animation();
            throwBkwd.SetupAnimation( "AlexContent", "throw_backward", 100, 100, 20, 70, false );
            Sprite.AddAnimation( "THROW_BACKWARD", throwBkwd );
            
            Animation throwDwn = new Animation();
            throwDwn.SetupAnimation( "AlexContent", "throw_down", 100, 100, 20, 70, false );
            Sprite.AddAnimation( "THROW_DOWN", throwDwn );
            
            Animation spawn = new Animation();
            spawn.SetupAnimation( "AlexContent", "arm_spawn", 100, 100, 67, 50, false );
            Sprite.AddAnimation( "SPAWN", spawn );
            
            Sprite.ChangeAnimation( "WALK" );
            
            Depth2D = 0.5f;
            
            // Scales throw force with screen size. Example: height 720 gives 36000, and a power of
            // 0.5 then pushes the ball with 18000 times the direction.
            m_maxThrowPower = ManagerManager.GameManager.GraphicsDevice.Viewport.Height * 50;
            
            m_arrow = new MiveFen_2D_Object( "Content", @"Textures/MenuItems/arrow", 20, 15 );
            m_arrow.Sprite.Color = Color.Black;
            m_arrow.Sprite.SetShader( new Outliner() );
            AddNodeObjectToChildren( m_arrow );
        }
        
        public override void Update( GameTime gameTime )
        {
            // Copies the owner's horizontal flip every frame, so the arm always faces the same way
            // as the body.
            Sprite.Effect = m_owner.Sprite.Effect;
            if( !m_isThrowing && Sprite.CurrentAnimation.Name != m_owner.Sprite.CurrentAnimation.Name )
            {
                Sprite.ChangeAnimation( m_owner.Sprite.CurrentAnimation.Name );
            }
            
            base.Update( gameTime );
        }
        
        public virtual void SetOwner( Alex alex )
        {
            m_owner = alex;
        }
        
        /// <summary>
        /// The stored direction is the raw argument. Normalizing the local copy of the struct does
        /// not change it, so ReleaseBall later scales the unnormalized vector.
        /// </summary>
        public virtual void Aim( Vector2 aim, float power )
        {
            if( !m_isThrowing )
            {
                m_ThrowingPower = power;
                m_throwingDirection = aim;
                if( aim != Vector2.Zero )
                {
                    aim.Normalize();
                    Vector2 sp = aim;
                    sp *= power;
                    
                    m_arrow.ShouldDraw = true;
                    // Arrow offset = unit aim * power * 50. Example: aim (0,3) with power 0.5
                    // normalizes to (0,1) and gives (0,25,0).
                    m_offsetPosition = new Vector3( sp, 0 ) * 50;
                    
                    m_arrow.Position = m_offsetPosition;
                    Vector3 tr = Vector3.Zero;
                    // AngleBetween's result is passed through ToDegrees, so the arrow's Z rotation
                    // is stored in degrees.
                    tr.Z = MathHelper.ToDegrees( ManagerManager.GraphicsManager.AngleBetween( Vector2.Zero, aim ) );
                    m_arrow.Rotation = tr;
                }
                else
                {
                    m_offsetPosition = Vector3.Zero;
                    m_arrow.ShouldDraw = false;
                }
            }
        }
        
        /// <summary>
        /// The Z rotation comes from the normalized Y of base+offset: Y * 180 / 2 degrees, so -1..1
        /// maps to -90..90. It is negated when X &lt; 0 to mirror left-side aims. Example:
        /// (0.6,0.8) gives 72; (-0.6,0.8) gives -72.
        /// </summary>
        public virtual void CalculateHandRotation()
        {
            if( (m_basePosition + m_offsetPosition).X < 0 )
            {
                Vector3 v = m_basePosition + m_offsetPosition; v.Normalize();
                Vector3 r = Rotation;
                r.Z = -(MathHelper.ToDegrees( v.Y * (float)Math.PI ) / 2f);
                Rotation = r;
            }
            else
            {
                Vector3 v = m_basePosition + m_offsetPosition; v.Normalize();
                Vector3 r = Rotation;
                r.Z = MathHelper.ToDegrees( v.Y * (float)Math.PI ) / 2f;
                Rotation = r;
            }
        }
        
        public virtual void PickUpBall()
        {
            // Always creates a new ball in the owner's current colour, replacing any ball already
            // held.
            m_ball = new ColorBall();
            m_ball.SetColor( m_owner.BallColor );
        }
        
        /// <summary>
        /// Tints the arm, and the held ball if there is one, so both show the new colour.
        /// </summary>
        public virtual void ChangeColor( Color color )
        {
            if( m_ball != null )
                m_ball.SetColor( color );
            
            Sprite.Color = color;
        }
        
        public virtual bool HasBall()
        {
            if( m_ball != null )
                return true;
            
            return false;
        }
        
        public virtual void ReleaseBall( Vector2 velocity, float power )
        {
            // A throw without a held ball creates one first, so a ball is always released.
            if( m_ball == null )
                PickUpBall();
            
            (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).BallThrown( m_ball.Color );
            
            // The hand's global translation is converted into the camera world node's local space.
            // The brush offset for the current throw animation is then added, so the ball appears
            // at the brush tip.
            Vector3 tr = GlobalMatrix.Translation;
            
            tr = ManagerManager.CameraManager.Current2DCamera.WorldNode.GlobalToLocal2D( tr );
            tr += GetBrushOffset();
            
            (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).AddToBallNode( m_ball );
            
            // The current scene must be a LevelScene, because both scene calls cast with "as". The
            // ball's physics body is created here, before force and position are applied to it.
            m_ball.InitAsCustomShape( m_owner.Physics );
            m_ball.Body.ApplyForce( velocity * power );
            
            m_ball.Body.Position = new Vector2( tr.X, tr.Y );
            
            m_ball.Thrown = true;
            // Dropping the reference ends the hand's ownership; the next throw or pickup makes a
            // new ball.
            m_ball = null;
        }
        
        /// <summary>
        /// Example: an 80x80 sprite in THROW_FORWARD gives (16,-16). When the sprite is flipped, X
        /// becomes -16. Animations not listed give a zero offset.
        /// </summary>
        public Vector3 GetBrushOffset()
        {
            Vector3 offset = Vector3.Zero;
            
            switch( Sprite.CurrentAnimation.Name )
            {
                case "THROW_DOWN":
                    offset.X = Sprite.Width * 0.2f;
                    break;
                
                case "THROW_FORWARD":
                    offset.X = Sprite.Width * 0.2f;
                    offset.Y = -Sprite.Height * 0.2f;
                    break;
                
                case "THROW_BACKWARD":
                    offset.Y = -Sprite.Height * 0.2f;
                    break;
            }
            
            if( Sprite.Effect != SpriteEffects.None )
                offset.X = -offset.X;
            
            return offset;
        }
        
        /// <summary>
        /// Returns true while a throw is in progress. Example: direction (0.1,1) has |X| &lt; 0.2
        /// and Y &gt; 0, so it plays THROW_DOWN. A flipped sprite with X = -0.5 plays
        /// THROW_FORWARD, because flipping swaps the forward and backward sides.
        /// </summary>
        public virtual bool ThrowingSequence( GameTime gameTime )
        {
            // A throw starts when the current animation is not a throw. The first call only picks
            // the animation and returns, and the release check begins on the next call.
            if( !Sprite.CurrentAnimation.Name.Contains( "THROW" ) )
            {
                m_isThrowing = true;
                
                if( m_throwingDirection.Y > 0 && m_throwingDirection.X > -0.2f && m_throwingDirection.X < 0.2f )  // down
                {
                    Sprite.ChangeAnimation( "THROW_DOWN" );
                }
                else if( m_throwingDirection.Y < 0 && m_throwingDirection.X > -0.2f && m_throwingDirection.X < 0.2f )  // up
                {
                    Sprite.ChangeAnimation( "THROW_BACKWARD" );
                }
                else if( Sprite.Effect == SpriteEffects.None )
                {
                    if( m_throwingDirection.X > 0 )           // right
                    {
                        Sprite.ChangeAnimation( "THROW_FORWARD" );
                    }
                    else                                 // left
                    {
                        Sprite.ChangeAnimation( "THROW_BACKWARD" );
                    }
                }
                else
                {
                    if( m_throwingDirection.X > 0 )           // right
                    {
                        Sprite.ChangeAnimation( "THROW_BACKWARD" );
                    }
                    else                                 // left
                    {
                        Sprite.ChangeAnimation( "THROW_FORWARD" );
                    }
                }
                
                return true;
            }
            
            // Releases at frame 10 of the throw animation using the stored direction and the
            // fraction of maximum power; m_hasThrown blocks a second release.
            if( Sprite.CurrentAnimation.CurrentFrame == 10 && m_hasThrown == false )
            {
                ReleaseBall( m_throwingDirection, m_ThrowingPower * m_maxThrowPower );
                m_hasThrown = true;
            }
            
            // Clearing both flags lets Aim and the animation syncing in Update work again.
            // Returning false tells the caller the sequence is over.
            if( Sprite.CurrentAnimation.ReachedEnd )
            {
                m_isThrowing = false;
                m_hasThrown = false;
                return false;
            }
            
            return true;
        }
    }
}
