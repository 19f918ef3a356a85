/*
 * Provides the level goal: a static circular target that completes the level when a black
 * ColorBall touches it. SetupGoal stores the content name and, in the editor, builds a goal
 * sprite; in play it builds a 50×50 beacon-shaded sprite. SpawnGoal must come after SetupGoal,
 * because it loads the ball texture from the stored content and creates the circle physics with
 * the collision handler. Update keeps the beacon shader at the goal's world translation.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveFen_Physics2D;
using PhysicsSimulator = FarseerGames.FarseerPhysics.PhysicsSimulator;
using Geom = FarseerGames.FarseerPhysics.Collisions.Geom;
using Body = FarseerGames.FarseerPhysics.Dynamics.Body;
using ContactList = FarseerGames.FarseerPhysics.Collisions.ContactList;
using CollisionEventHandler = FarseerGames.FarseerPhysics.Collisions.CollisionEventHandler;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using MiveFen.Graphics;
using MiveFen;
using MiveFen.GameObjects;

namespace ChangeOfColor
{
    public class Goal : BaseObject
    {
        /// <summary>
        /// Set by SetupGoal and read by SpawnGoal; it stays empty if SpawnGoal runs first.
        /// </summary>
        string m_content = string.Empty;

        public override void Init()
        {
            
        }
        public virtual void SetupGoal(string content, bool isEditor)
        {
            m_content = content;

            if (isEditor)
            {
                Sprite = new MiveFen_Sprite();

                Depth2D = 1;

                SpriteWidthModifier = 0.1f;
                // The height modifier is the new sprite's width divided by the viewport height.
                SpriteHeightModifier = (float)Sprite.Width / (float)ManagerManager.GameManager.GraphicsDevice.Viewport.Height;

                Animation a = new Animation();
                a.SetupAnimation(content, "Textures/Objects/goal");
                Sprite.AddAnimation("BASE", a);
                Sprite.ChangeAnimation("BASE");
            }
            else
            {
                Sprite = new MiveFen_Sprite(0, 0, 50, 50);
                Sprite.SetShader(m_shader);
                // An existing body is disabled so the goal stays inert until SpawnGoal enables it.
                if (Body != null)
                    Body.Enabled = false;
            }
        }

        public virtual void SpawnGoal()
        {
            Animation a = new Animation();
            a.SetupAnimation(m_content, "Textures/Objects/ball");
            Sprite.AddAnimation("BASE", a);
            Sprite.ChangeAnimation("BASE");
            Sprite.Color = Color.Black;

            // The radius is 1% of the viewport width, e.g. 12.8 at 1280 pixels.
            InitAsCircle((ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).Physics,
                ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.01f, 1, 8); 
            Geomatry.Tag = this;
            Geomatry.OnCollision += new CollisionEventHandler(OnCollision);
            // Group 100 differs from the balls' group 99, so the two can collide.
            Geomatry.CollisionGroup = 100;
            
            Body.Position = new Vector2(Position.X, Position.Y);
            Body.IsStatic = true;
            Body.Enabled = true;
        }
        public override void Update(GameTime gameTime)
        {
            if (Sprite.Shader != null)
            {
                m_shader.Position = new Vector2(GlobalMatrix.Translation.X, GlobalMatrix.Translation.Y);
            }

            base.Update(gameTime);
        }
        public override bool OnCollision(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is ColorBall)
            {
                if ((g2.Tag as ColorBall).Color == Color.Black)
                {
                    (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).GoalReached();
                    // Only a black ball triggers GoalReached; the goal body is then disabled and
                    // the ball removed.
                    Body.Enabled = false;
                    (g2.Tag as ColorBall).Remove = true;
                }
                // Every contact returns false, so nothing ever bounces off the goal.
                return false;
            }
            return false;
        }

        /// <summary>
        /// Initialised with the object, so SetupGoal and Update can use it immediately.
        /// </summary>
        private BeaconShader m_shader = new BeaconShader();
    }
}
