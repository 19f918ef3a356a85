/*
 * Drives the minotaur boss through a repeating cycle of walks, jumps, a charging axe attack and a
 * stomp that drops projectiles, keyed by the integer AttackPattern. Wall collisions move the
 * pattern on and set a wait, OnNewPattern starts the jump or attack for the current pattern, and
 * UpdatePattern does the walking. Animation key frames and animation ends finish each step. A
 * separate static hitbox, PunchEntity, follows the axe sprite every Update and is enabled only
 * while an attack or a landing hit is live.
 */
using System;
using IceCream;
using IceCream.Attributes;
using IceCream.Components;
using IceCream.SceneItems;
using IceCream.Farseer;
using IceCream.Farseer.Collision.Shapes;
using Microsoft.Xna.Framework;

namespace Zenvozo.Gameplay.Actors.Bosses
{
    [IceComponent("MinotaurComponent")]
    public class MinotaurComponent : BossComponent
    {
        /// <summary>
        /// These are animation names and also key frame names checked in OnKeyFrameReached; STOMP
        /// is compared with both the animation and a key frame.
        /// </summary>
        public const string ATTACK = "Attack";
        public const string STOMP = "Stomp";


        /// <summary>
        /// Static axe hitbox built in OnRegister; Update and the attack methods use it, so they
        /// expect OnRegister to have run first.
        /// </summary>
        public FarseerEntity PunchEntity { get; set; }

        /// <summary>
        /// Direction picked at random when the charge ends; UpdatePattern reads it in pattern 3.
        /// </summary>
        private bool _goRight;

        public MinotaurComponent()
        {
            // Body outline in pixels: a box 150 wide whose bottom edge dips to a point 400 down at
            // the middle.
            PolygonData = "0 0;150 0;150 380;75 400;0 380";
            CollisionPolyOffset = new Vector2(0, 37);

            MaxHealth = 30; 
            WaitCounter.ResetTo(60);

            JumpPower += 1500;
            MaxHealth = 40;
            HurtCounter.ResetTo(25);

            JumpPower = 500 * Mass;
            MaxMoveSpeed = 180;

            AttackPower = 1;
            CollisionPower = 1;
        }

        public override void OnRegister()
        {
            base.OnRegister ();
            OwnerEntity.KeyFrameReached += new EventHandler(OnKeyFrameReached);

            // The punch box is 222 by 148, in the enemy collision category and testing only
            // against the player; its Tag holds this component, so the boss can be reached from
            // the shape.
            PunchEntity = new FarseerEntity(new Vector2(0, 18));
            PunchEntity.InitFromPolygon(Polygon.FromRectangle(new Rectangle(0, 0, 222, 148)));
            PunchEntity.Geom.CollisionCategories = Collisions.Manager.GetCollisionGroupFromType(Collisions.CollisionType.Enemy);
            PunchEntity.Geom.CollidesWith = Collisions.Manager.GetCollisionGroupFromType(Collisions.CollisionType.Player);
            PunchEntity.SetStatic();
            PunchEntity.Position = CollisionEntity.Body.Position;
            PunchEntity.Geom.Tag = this;
            // Starts disabled; PrimaryAttack, SecondaryAttack and OnLand turn it on, and
            // OnAnimEnded turns it off.
            PunchEntity.Body.Enabled = false;
        }

        public override void RestoreInitialValues()
        {
            base.RestoreInitialValues();

            // The null check covers a restore that runs before OnRegister has built the hitbox.
            if(PunchEntity != null)
                PunchEntity.Body.Enabled = false;
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);

            //Update Axe position
            SceneItem item = OwnerEntity.SceneItemBank["Axe"];
            // The owner's bank must hold an "Axe" item. The hitbox sits 200 units from the axe
            // along its rotation, mirrored when IsReverse is set: at rotation 0 it is at the axe
            // position plus (200, 0), or plus (-200, 0) when reversed.
            float distance = 200;
            if (IsReverse)
                distance = -200;

            Vector2 pos = Vector2.Zero;
            pos.X = distance * IceMath.CosFromRadians(item.Rotation);
            pos.Y = distance * IceMath.SinFromRadians(item.Rotation);

            // Rotation is copied as well, so the box tilts with the swing.
            PunchEntity.Body.Rotation = item.Rotation;
            PunchEntity.Position = item.Position + pos; 
        }

        public void OnKeyFrameReached(object sender, EventArgs events)
        {
            // The sender is the key frame, and its Parent is the animation that owns it; that is
            // how the Attack frame of the charge is told apart from the Attack frame of the stomp.
            var kf = sender as CompositeKeyFrame;

            if (kf.Name == "death")
            {
                GM_Game.PlaySound(GlobalSoundEffects.MinotaurDeath, -0.1f);
            }
            else if (kf.Name == "roar")
            {
                GM_Game.PlaySound(GlobalSoundEffects.MinotaurIntro, -0.1f);
            }
            else
            {
                if (kf.Parent.Name == MinotaurComponent.ATTACK 
                    && kf.Name == MinotaurComponent.ATTACK)
                {
                    // On the charge's Attack key frame the boss lunges. The speed cap is lifted
                    // and an impulse of 18500 is applied along X, negative when facing reverse.
                    // OnAnimEnded restores the cap.
                    LimitMaxSpeed = false;
                    float impulse = 18500;
                    if (IsReverse) impulse = -impulse;
                  
                    CollisionEntity.Body.ApplyImpulse(new Vector2(impulse, 0));
                    GM_Game.PlaySound(GlobalSoundEffects.MinotaurAttack, Randomizer.Float(-0.1f, 0.1f));
                }
                else if(kf.Parent.Name == MinotaurComponent.STOMP)
                {
                    if (kf.Name == MinotaurComponent.ATTACK)
                    {
                        GM_Game.PlaySound(GlobalSoundEffects.MinotaurAttack, Randomizer.Float(-0.1f, 0.1f));
                    }
                    else if(kf.Name == MinotaurComponent.STOMP )
                    {
                        GM_Game.PlaySound(GlobalSoundEffects.YetiLanding, Randomizer.Float(-0.4f, 0.5f));
                    }
                }
            }
        }

        public override void OnAnimEnded(CompositeAnimation anim)
        {
            base.OnAnimEnded(anim);

            // After the charge the boss restores the speed cap, jumps, enters pattern 3 and picks
            // a random walking direction for it.
            if (anim.Name == ATTACK)
            {
                LimitMaxSpeed = true;
                Jump(false);
                _lastFrameColliding = 0;
                AttackPattern = 3;
                _goRight = false;
                if(Randomizer.Integer(1, 10) <= 5)
                    _goRight = true;
            }
            else if (anim.Name == STOMP)
            {
                // The stomp drops three projectiles at X 500, 750 and 1000, all shifted by one
                // random offset drawn with bounds -140 and 100, at Y -400 and angle 90 degrees.
                // For example, an offset of -40 gives 460, 710 and 960. The cycle then restarts at
                // pattern 0 in Idle with a wait of 200.
                int offset = Randomizer.Integer(-140, 100);
                Level.Current.BossProjectilesManager.FireNewProjectile(this, new Vector2(750 + offset, -400), MathHelper.ToRadians(90));
                Level.Current.BossProjectilesManager.FireNewProjectile(this, new Vector2(500 + offset, -400), MathHelper.ToRadians(90));
                Level.Current.BossProjectilesManager.FireNewProjectile(this, new Vector2(1000 + offset, -400), MathHelper.ToRadians(90));
                AttackPattern = 0;
                ForceStateTo(ActorStates.Idle);
                WaitCounter.ResetTo(200);
            }

            // Every animation end disables the hitbox, JumpLand included, so a landing hit lasts
            // until its animation finishes.
            PunchEntity.Body.Enabled = false;
        }

        #region Callbacks 

        public override void OnLand()
        {
            base.OnLand();
            // A landing while alive and activated counts as an attack: the hitbox turns on and
            // JumpLand plays.
            if (IsAlive && Activated)
            {
                IsAttacking = true;
                PunchEntity.Body.Enabled = true;
                OwnerEntity.PlayAnimation("JumpLand");

                GM_Game.PlaySound(GlobalSoundEffects.MinotaurAttack, Randomizer.Float(-0.1f, 0.1f));
            }
        }

        protected override void OnCollisionLeft()
        {
            // Touching the left wall turns the boss to face away from it. Pattern 0 goes to 1 with
            // a wait of 60; the random walk (3) also goes to 1, with a longer wait of 120.
            IsReverse = false;

            if (AttackPattern == 0)
            {
                AttackPattern = 1;
                WaitCounter.ResetTo(60);
            }

            if (AttackPattern == 3)
            {
                AttackPattern = 1;
                WaitCounter.ResetTo(120);
            }
        }

        protected override void OnCollisionRight()
        {
            // At the right wall the boss faces back. Pattern 1 goes to 2, which OnNewPattern turns
            // into the charge, and pattern 3 goes to 4, which becomes the stomp.
            IsReverse = true;

            if (AttackPattern == 1)
            {
                AttackPattern = 2;
                WaitCounter.ResetTo(60);
            }

            if (AttackPattern == 3)
            {
                AttackPattern = 4;
                WaitCounter.ResetTo(120);
            }
        }

        /// <summary>
        /// One full round runs: 0 walks to the left wall, then 1 walks to the right wall, 2
        /// charges, 3 walks a random way to 1 or 4, 4 stomps, and it returns to 0. Pattern 3 has no
        /// branch here because UpdatePattern is walking it to a wall.
        /// </summary>
        protected override void OnNewPattern()
        {
            if (AttackPattern == 0 || AttackPattern == 1)
            {
                Jump(false);
            }
            else if (AttackPattern == 2)
            {
                PrimaryAttack();
            }
            else if (AttackPattern == 4)
            {
                SecondaryAttack();
            }
        }

        public override void UpdatePattern()
        {
            // Pattern 0 walks reversed toward the left wall, 1 walks forward toward the right, and
            // 3 goes whichever way _goRight chose; DoWalk's argument is always the opposite of
            // IsReverse.
            if (AttackPattern == 0)
            {
                IsReverse = true;
                DoWalk(false);
            }
            else if (AttackPattern == 1)
            {
                IsReverse = false;
                DoWalk(true);
            }
            else if (AttackPattern == 3)
            {
                IsReverse = !_goRight;
                DoWalk(_goRight);
            }
        }

        #endregion

        #region Attack

        public override void PrimaryAttack()
        {
            base.PrimaryAttack();

            // IsAttacking and the enabled hitbox make the Attack animation hurt; the lunge itself
            // comes from its key frame.
            IsAttacking = true;
            OwnerEntity.PlayAnimation(ATTACK);
            PunchEntity.Body.Enabled = true;
        }

        public override void SecondaryAttack()
        {
            base.SecondaryAttack();

            IsAttacking = true;
            // Same setup for the stomp; its projectiles fall only when the STOMP animation ends.
            OwnerEntity.PlayAnimation(STOMP);
            PunchEntity.Body.Enabled = true;
        }

        #endregion

    }
}
