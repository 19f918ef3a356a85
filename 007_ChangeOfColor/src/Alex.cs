/*
 * Player character built as one upright physics box with extra head and feet geoms on the same
 * body. It handles walking, jumping, the current ball color, throwing through a child hand object,
 * and death, which swaps the character for pre-built loose body parts. InitAsCustomShape sizes the
 * box from the sprite, so Sprite must already be set, as Init does. It then calls InitAsRectangle
 * to attach geoms and handlers, and builds the disabled dead parts. Each frame Update either plays
 * the spawn animation or applies the movement queued by MoveLeft/MoveRight, updates ground state
 * and advances a throw. Collision callbacks update the grounded flags and call Die.
 */
using System;
using System.Collections.Generic;
using MiveFen.GameObjects;
using MiveFen_Physics2D;
using MiveFen;
using MiveFen.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework.Input;

namespace ChangeOfColor
{
    public class Alex : MiveFen_Basic2DPhysicsObject
    {
        public Color BallColor
        {
            get { return m_ballColor; }
        }

        public bool IsThrowing
        {
            get { return m_isThrowing; }
        }

        public bool IsMortal
        {
            get { return m_isMortal; }
            set { m_isMortal = value; }
        }

        /// <summary>
        /// Both stay at -1 until InitAsCustomShape sets them to 40% and 80% of the sprite size. Die
        /// uses them to place the dead parts.
        /// </summary>
        float m_width = -1;
        float m_height = -1;
      
        /// <summary>
        /// Init overwrites this with 1.5 times the sprite width. Update multiplies it by the queued
        /// input amount and the frame time.
        /// </summary>
        float m_speed = 300;
        /// <summary>
        /// Holds a movement request for one frame only. Update applies it and resets it to zero, so
        /// input must call MoveLeft/MoveRight every frame to keep moving.
        /// </summary>
        Vector2 m_velocity = Vector2.Zero;
        /// <summary>
        /// Starts true, so the character counts as airborne until the feet geom first touches
        /// something.
        /// </summary>
        bool m_airborn = true;
        /// <summary>
        /// Jump copies this into m_airbornCounter. Because 0.3 is above the 0.1 grace window, a
        /// second jump is refused until the feet land again.
        /// </summary>
        double m_airbornLimit = 0.3;
        bool m_entering = false;
        bool m_exiting = false;
        /// <summary>
        /// Seconds spent airborne since the last feet contact. While it is under 0.1, Jump still
        /// works after walking off an edge.
        /// </summary>
        double m_airbornCounter = 0;
        Color m_ballColor = Color.Blue;
        /// <summary>
        /// InitAsCustomShape replaces this with 30000 times the mass before any jump can happen.
        /// </summary>
        float m_jumpPower = 1;
        bool m_isMortal = true;
        bool m_isDead = false;

        Geom m_head;
        Geom m_feet;
        /// <summary>
        /// The last geom the feet touched. OnSeparation_Feet only marks the character airborne when
        /// the feet leave this geom. Jump requires it to be non-null.
        /// </summary>
        Geom m_foothold;
        ThrowingHand m_hand;
        bool m_isThrowing;
        /// <summary>
        /// The six dead parts are built once with their bodies disabled. Die positions them, adds
        /// them to the level and enables their physics.
        /// </summary>
        BaseObject m_deadHead;
        BaseObject m_deadBody;
        BaseObject m_deadLeftFoot;
        BaseObject m_deadRightFoot;
        BaseObject m_deadRightHand;
        BaseObject m_deadLeftHand;

        /// <summary>
        /// Registers four animations and starts on WALK. JUMP and SPAWN do not loop, which lets
        /// SpawnSequence wait for ReachedEnd. Also creates the hand as a child named HAND.
        /// </summary>
        public override void Init()
        {
            Depth2D = 0.55f;
            Sprite = new MiveFen_Sprite(0,0,80,80);
            Animation anim;
     
            anim = new Animation();
            anim.SetupAnimation("AlexContent", "body_walk", 100,100,35,48,true);
            Sprite.AddAnimation("WALK", anim);

            anim = new Animation();
            anim.SetupAnimation("AlexContent", "body_idle", 100, 100, 71, 24, true);
            Sprite.AddAnimation("IDLE", anim);

            anim = new Animation();
            anim.SetupAnimation("AlexContent", "body_jump", 100, 100, 25, 74, false);
            Sprite.AddAnimation("JUMP", anim);
            
            anim = new Animation();
            anim.SetupAnimation("AlexContent", "body_spawn", 100,100,67,50,false);
            Sprite.AddAnimation("SPAWN",anim);

            Sprite.ChangeAnimation("WALK");

            m_hand = new ThrowingHand();
            m_hand.SetOwner(this);
            AddNodeObjectToChildren(m_hand, "HAND");
            m_hand.Sprite.Color = Color.Blue;

            m_speed = Sprite.Width * 1.5f;

            Outliner shader = new Outliner();
            Sprite.SetShader(shader);
        }

        /// <summary>
        /// Head, body and hand sprites are half the character sprite; foot sprites are 70% by 80%.
        /// Foot and hand physics sizes come from m_deadBody's sprite, so the body must be built
        /// before them. Every part's body stays disabled until Die turns it on.
        /// </summary>
        public virtual void InitDeadBodyParts()
        {
            m_deadHead = new BaseObject();
            m_deadHead.Sprite = new MiveFen_Sprite(0, 0, (int)(Sprite.Width - (Sprite.Width * 0.5f)), (int)(Sprite.Height - (Sprite.Height * 0.5f)));
            Animation anim = new Animation();
            anim.SetupAnimation("AlexContent", "char_head");
            m_deadHead.Sprite.AddAnimation("BASE", anim);
            m_deadHead.Sprite.ChangeAnimation("BASE");
            m_deadHead.Sprite.Effect = Sprite.Effect;
            m_deadHead.InitAsCircle(Physics, m_deadHead.Sprite.Width * 0.25f, 0.2f, 8);
            m_deadHead.Body.Enabled = false;
           

            m_deadBody = new BaseObject();
            m_deadBody.Sprite = new MiveFen_Sprite(0, 0, (int)(Sprite.Width - (Sprite.Width * 0.5f)), (int)(Sprite.Height - (Sprite.Height * 0.5f)));
            Animation anim2 = new Animation();
            anim2.SetupAnimation("AlexContent", "char_body");
            m_deadBody.Sprite.AddAnimation("BASE", anim2);
            m_deadBody.Sprite.ChangeAnimation("BASE");
            m_deadBody.Sprite.Effect = Sprite.Effect;
            m_deadBody.InitAsRectangle(Physics, m_deadBody.Sprite.Width * 0.4f, m_deadBody.Sprite.Height * 0.8f, 1);
            m_deadBody.Body.Enabled = false;
           

            m_deadLeftFoot = new BaseObject();
            m_deadLeftFoot.Sprite = new MiveFen_Sprite(0, 0, (int)(Sprite.Width - (Sprite.Width * 0.3f)), (int)(Sprite.Height - (Sprite.Height * 0.2f)));
            Animation anim3 = new Animation();
            anim3.SetupAnimation("AlexContent", "char_L_foot");
            m_deadLeftFoot.Sprite.AddAnimation("BASE", anim3);
            m_deadLeftFoot.Sprite.ChangeAnimation("BASE");
            m_deadLeftFoot.Sprite.Effect = Sprite.Effect;
            m_deadLeftFoot.InitAsRectangle(Physics, m_deadBody.Sprite.Width * 0.15f, m_deadBody.Sprite.Height * 0.3f, 0.1f);
            m_deadLeftFoot.Body.Enabled = false;
            // Feet and hands share collision group 100 with the character's own geoms. Farseer
            // does not collide geoms that share a non-zero group.
            m_deadLeftFoot.CollisionGroup = 100;

            m_deadRightFoot = new BaseObject();
            m_deadRightFoot.Sprite = new MiveFen_Sprite(0, 0, (int)(Sprite.Width - (Sprite.Width * 0.3f)), (int)(Sprite.Height - (Sprite.Height * 0.2f)));
            Animation anim4 = new Animation();
            anim4.SetupAnimation("AlexContent", "char_R_foot");
            m_deadRightFoot.Sprite.AddAnimation("BASE", anim4);
            m_deadRightFoot.Sprite.ChangeAnimation("BASE");
            m_deadRightFoot.Sprite.Effect = Sprite.Effect;
            m_deadRightFoot.InitAsRectangle(Physics, m_deadBody.Sprite.Width * 0.15f, m_deadBody.Sprite.Height * 0.3f, 0.1f);
            m_deadRightFoot.Body.Enabled = false;
            m_deadRightFoot.CollisionGroup = 100;

            m_deadLeftHand = new BaseObject();
            m_deadLeftHand.Sprite = new MiveFen_Sprite(0, 0, (int)(Sprite.Width - (Sprite.Width * 0.5f)), (int)(Sprite.Height - (Sprite.Height * 0.5f)));
            Animation anim5 = new Animation();
            anim5.SetupAnimation("AlexContent", "char_L_hand");
            m_deadLeftHand.Sprite.AddAnimation("BASE", anim5);
            m_deadLeftHand.Sprite.ChangeAnimation("BASE");
            m_deadLeftHand.Sprite.Effect = Sprite.Effect;
            m_deadLeftHand.InitAsRectangle(Physics, m_deadBody.Sprite.Width * 0.15f, m_deadBody.Sprite.Height * 0.3f, 0.1f);
            m_deadLeftHand.Body.Enabled = false;
            m_deadLeftHand.CollisionGroup = 100;

            m_deadRightHand = new BaseObject();
            m_deadRightHand.Sprite = new MiveFen_Sprite(0, 0, (int)(Sprite.Width - (Sprite.Width * 0.5f)), (int)(Sprite.Height - (Sprite.Height * 0.5f)));
            Animation anim6 = new Animation();
            anim6.SetupAnimation("AlexContent", "char_R_hand");
            m_deadRightHand.Sprite.AddAnimation("BASE", anim6);
            m_deadRightHand.Sprite.ChangeAnimation("BASE");
            m_deadRightHand.Sprite.Effect = Sprite.Effect;
            m_deadRightHand.InitAsRectangle(Physics, m_deadBody.Sprite.Width * 0.15f, m_deadBody.Sprite.Height * 0.3f, 0.1f);
            m_deadRightHand.Body.Enabled = false;
            m_deadRightHand.CollisionGroup = 100;

        }

        /// <summary>
        /// Unhooks the body, head and feet handlers, so the removed character no longer reacts to
        /// contacts. The feet geom is then taken out of the simulator and disposed before the base
        /// cleanup runs.
        /// </summary>
        public override void AfterRemove()
        {
            Geomatry.OnCollision -= OnCollision_Body;
            m_head.OnCollision -= OnCollision_Head;
            m_feet.OnCollision -= OnCollision_Feet;
            m_feet.OnSeparation -= OnSeparation_Feet;
            Physics.Remove(m_feet);
            m_feet.Dispose();
            base.AfterRemove();
        }

        public override void InitAsRectangle(PhysicsSimulator physics, float width, float height, float mass)
        {
            base.InitAsRectangle(physics, width, height, mass);
            // Infinite moment of inertia means contacts can never rotate the body, so the
            // character stays upright.
            Body.MomentOfInertia = float.PositiveInfinity;
            Geomatry.CollisionGroup = 100;

            Geomatry.OnCollision +=  new CollisionEventHandler(OnCollision_Body);

            // Head geom is 30% of the width by 10% of the height, centred on the top edge. For a
            // 32 by 64 box it is 9.6 by 6.4, offset -32 on Y.
            m_head = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(Physics, Body, width - (width * 0.7f), height - (height * 0.9f), new Vector2(0,-height * 0.5f),0);
            m_head.CollisionGroup = 100;
            m_head.OnCollision += new CollisionEventHandler(OnCollision_Head);

            // Feet geom is 90% of the width and 2.5% of the height, set 0.55 of the height below
            // centre, just under the box. For a 32 by 64 box it is 28.8 by 1.6, offset 35.2 on Y.
            m_feet = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateRectangleGeom(physics, Body, width * 0.9f, (height - (height * 0.95f)) * 0.5f, new Vector2(0, height * 0.55f), 0);
            m_feet.FrictionCoefficient = 1;
            m_feet.CollisionGroup = 100;
            m_feet.OnCollision += new CollisionEventHandler(OnCollision_Feet);
            m_feet.OnSeparation += new SeparationEventHandler(OnSeparation_Feet);

            // Other objects reach this instance through the body's Tag, the same way
            // OnCollision_Body reads the other body's Tag.
            Body.Tag = this;
        }

        public override void InitAsCustomShape(PhysicsSimulator physics)
        {
            m_width = Sprite.Width * 0.4f;
            m_height = Sprite.Height * 0.8f;
            float mass = 1;
            m_jumpPower = 30000 * mass;
            InitAsRectangle(physics, m_width, m_height, mass);
            InitDeadBodyParts();

        }

        /// <summary>
        /// Only starts the SPAWN animation and sets the entering flag. Update then calls
        /// SpawnSequence each frame until the animation has finished.
        /// </summary>
        public virtual void Spawn()
        {
            m_entering = true;
            m_isDead = false;
            Sprite.ChangeAnimation("SPAWN");
        }


        /// <summary>
        /// The exiting flag makes Update skip all gameplay logic and makes MoveLeft/MoveRight do
        /// nothing. Disabling the body and making it static stops the simulation from moving it.
        /// </summary>
        public virtual void DeSpawn()
        {
            m_exiting = true;
            Body.Enabled = false;
            Body.IsStatic = true;
           
        }

        /// <summary>
        /// Returns true while the spawn animation is still playing. On the frame it reaches the
        /// end, it enables the body and returns false, which ends the entering state in Update.
        /// </summary>
        public virtual bool SpawnSequence()
        {
            if (Sprite.CurrentAnimation.ReachedEnd == true)
            {
                Body.Enabled = true;
                return false;
            }
            return true;
        }
     

        public override void Update(GameTime gameTime)
        {
            if (m_entering == true)
            {
                m_entering = SpawnSequence();
            }
            else if (m_exiting == false)
            {
                
                // The current scene is used as a LevelScene here, for its bounds and its
                // out-of-bounds switch.
                LevelScene level = MiveFen.ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene;
                if (level.CheckOutOfBound == true)
                {
                    if (Body.Position.Y > level.LowerBounds || Body.Position.Y < level.UpperBounds)
                    {
                        OnOutOfBounds();
                    }
                }

              

                if (m_airborn == true)
                {
                    m_airbornCounter += gameTime.ElapsedGameTime.TotalSeconds;
                    // After 0.1 seconds in the air, the JUMP animation starts and the foothold is
                    // cleared, which ends the grace period in which Jump still works.
                    if (m_airbornCounter > 0.1)
                    {

                        if (Sprite.CurrentAnimation.Name != "JUMP")
                        {
                            Sprite.ChangeAnimation("JUMP");
                            m_foothold = null;
                        }
                    }
                }


                if (m_velocity != Vector2.Zero)
                {
                    // The position is moved directly instead of by force, so horizontal walking
                    // does not add to the body's physics velocity. With speed 120, an amount of -1
                    // and a 1/60 second frame, X changes by -2.
                    Body.Position += m_velocity * m_speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    m_velocity = Vector2.Zero;
                    // WALK and IDLE are only chosen on the ground, so the JUMP animation keeps
                    // playing in the air.
                    if (Sprite.CurrentAnimation.Name != "WALK" && m_airborn == false)
                    {
                        Sprite.ChangeAnimation("WALK");
                    }
                }
                else
                {
                    if (Sprite.CurrentAnimation.Name != "IDLE" && m_airborn == false)
                    {
                        Sprite.ChangeAnimation("IDLE");
                    }
                }

                if (m_isThrowing == true)
                {
                    // The hand returns false when its throw is over, which clears the throwing
                    // flag and lets Aim work again.
                    m_isThrowing = ThrowingSequence(gameTime);
                }

            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Reloads the scene, then turns the check off on whatever scene is current afterwards.
        /// This keeps the following frames from starting another reload.
        /// </summary>
        public virtual void OnOutOfBounds()
        {
            SceneHandler handler = MiveFen.ManagerManager.GameManager.SceneHandler as SceneHandler;
            handler.Reload();
          
            LevelScene level = MiveFen.ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene;
            level.CheckOutOfBound = false;
        }

        /// <summary>
        /// Returning false makes Farseer ignore the contact, so color balls pass through the
        /// character. Touching any body tagged with a BaseObject marked IsDangerous kills the
        /// character.
        /// </summary>
        public virtual bool OnCollision_Body(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is ColorBall)
            {
                return false;
            }
            if (g2.Body.Tag != null)
            {
                BaseObject otherObject = g2.Body.Tag as BaseObject;
                if (otherObject.IsDangerous == true)
                {
                    Die();
                }
            }
            return true;
        }

        /// <summary>
        /// Any contact on the head except a color ball kills the character, for example when
        /// something lands on top of it.
        /// </summary>
        public virtual bool OnCollision_Head(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is ColorBall)
            {
                return false;
            }

            Die();
            return true;
        }

        /// <summary>
        /// Landing resets the airborne state and records what the character stands on. Hitting
        /// something at a speed above 800 kills the character. This uses the full velocity length,
        /// so fast sideways motion counts too.
        /// </summary>
        public virtual bool OnCollision_Feet(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is ColorBall)
            {
                return false;
            }
            m_airborn = false;
            m_airbornCounter = 0;
            m_foothold = g2;

            if (Body.LinearVelocity.Length() > 800)
            {
                Die();
            }
            return true;
        }

        /// <summary>
        /// Separating from any geom other than the recorded foothold leaves the character grounded,
        /// so brushing against a wall while standing does not cause a fall.
        /// </summary>
        public virtual void OnSeparation_Feet(Geom g1, Geom g2)
        {
            if (m_foothold != null &&  m_foothold == g2)
            {
                m_airborn = true;
            }
        }


        /// <summary>
        /// Does nothing if the character is immortal or already dead, so several fatal contacts in
        /// one step only spawn the parts once. Setting Remove flags the character for removal.
        /// </summary>
        public virtual void Die()
        {
            if (m_isMortal == false || m_isDead == true)
            {
                return;
            }
            m_isDead = true;

            Remove = true;
            

            // Parts are placed relative to the body centre: head half a height above, feet half a
            // height below at 30% of the width to either side, hands level with the centre at the
            // same side offsets. Each part copies the current flip.
            m_deadHead.Body.Position = Geomatry.Position - new Vector2(0, m_height * 0.5f);
            m_deadHead.Sprite.Effect = Sprite.Effect;
            (MiveFen.ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).LevelItemNode.AddNodeObjectToChildren(m_deadHead);
            m_deadHead.Body.Enabled = true;


            m_deadBody.Body.Position = Geomatry.Position;
            m_deadBody.Sprite.Effect = Sprite.Effect;
            (MiveFen.ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).LevelItemNode.AddNodeObjectToChildren(m_deadBody);
            m_deadBody.Body.Enabled = true;


            m_deadLeftFoot.Body.Position = Geomatry.Position + new Vector2(m_width * 0.3f, m_height*0.5f);
            m_deadLeftFoot.Sprite.Effect = Sprite.Effect;
            (MiveFen.ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).LevelItemNode.AddNodeObjectToChildren(m_deadLeftFoot);
            m_deadLeftFoot.Body.Enabled = true;

           

            m_deadRightFoot.Body.Position = Geomatry.Position + new Vector2(-m_width * 0.3f, m_height * 0.5f);
            m_deadRightFoot.Sprite.Effect = Sprite.Effect;
            (MiveFen.ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).LevelItemNode.AddNodeObjectToChildren(m_deadRightFoot);
            m_deadRightFoot.Body.Enabled = true;

           
            m_deadLeftHand.Body.Position = Geomatry.Position + new Vector2(m_width * 0.3f, 0);
            m_deadLeftHand.Sprite.Effect = Sprite.Effect;
            (MiveFen.ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).LevelItemNode.AddNodeObjectToChildren(m_deadLeftHand);
            m_deadLeftHand.Body.Enabled = true;

            m_deadRightHand.Body.Position = Geomatry.Position + new Vector2(m_width * -0.3f, 0);
            m_deadRightHand.Sprite.Effect = Sprite.Effect;
            (MiveFen.ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).LevelItemNode.AddNodeObjectToChildren(m_deadRightHand);
            m_deadRightHand.Body.Enabled = true;

            
        }

        /// <summary>
        /// Does not negate the amount, so the caller must pass a negative value to move left. The
        /// sprite is flipped and the hand is moved one hand width to the left side.
        /// </summary>
        public virtual void MoveLeft(float floatStateAmount)
        {
            if (m_exiting == false)
            {
                m_velocity = Vector2.UnitX * floatStateAmount;
                Sprite.Effect = SpriteEffects.FlipHorizontally;
                m_hand.BasePosition = new Vector3(-m_hand.Sprite.Width, 0, 0);
            }
        }

        public virtual void MoveRight(float floatStateAmount)
        {
            if (m_exiting == false)
            {
                m_velocity = Vector2.UnitX * floatStateAmount;
                Sprite.Effect = SpriteEffects.None;
                m_hand.BasePosition = new Vector3(m_hand.Sprite.Width, 0, 0);
            }
        }

        /// <summary>
        /// A jump needs a foothold, and the character must be grounded or in the air for less than
        /// 0.1 seconds. The upward force is applied once, and the counter is set to 0.3 so the jump
        /// cannot repeat.
        /// </summary>
        public virtual void Jump()
        {
            if (m_foothold != null)
            {
                if (m_airborn == false || m_airbornCounter < 0.1)
                {

                    Body.ApplyForce(-Vector2.UnitY * m_jumpPower);
                    m_airborn = true;
                    m_airbornCounter = m_airbornLimit;
                    Sprite.ChangeAnimation("JUMP");
                }
            }
        }

        /// <summary>
        /// Aiming is ignored while a throw is running, so the hand keeps the aim it had when the
        /// throw started.
        /// </summary>
        public virtual void Aim(Vector2 aim, float power)
        {
            if (m_isThrowing == false)
            {
                m_hand.Aim(aim, power);
            }
        }

        /// <summary>
        /// Only sets the flag. Update then advances the hand's throw every frame until it finishes.
        /// </summary>
        public virtual void Throw(float power)
        {
            m_isThrowing = true;
        }

        public virtual bool ThrowingSequence(GameTime gameTime)
        {
            return m_hand.ThrowingSequence(gameTime);
        }

        /// <summary>
        /// The color only changes while the body is enabled, which rules out the spawn animation
        /// and the despawned state.
        /// </summary>
        public virtual void ChangeBallColor(Color color)
        {
            if (Body.Enabled == true)
            {
                m_ballColor = color;
                m_hand.ChangeColor(color);
            }
        }


        /// <summary>
        /// Hit box is half the sprite's drawing box, centred on the global translation. An 80 by 80
        /// box centred at (100, 200) gives a 40 by 40 box at X 80, Y 180.
        /// </summary>
        public override Rectangle GetHitBox()
        {
            Rectangle box = Sprite.DrawingBox;
            box.Width = (int)(box.Width * 0.5f);
            box.Height = (int)(box.Height * 0.5f);
            Matrix globalMatrix = GlobalMatrix;
            box.X = Convert.ToInt32(globalMatrix.Translation.X - (box.Width * 0.5f));
            box.Y = Convert.ToInt32(GlobalMatrix.Translation.Y - (box.Height * 0.5f));
            return box;
        }
    }
}
