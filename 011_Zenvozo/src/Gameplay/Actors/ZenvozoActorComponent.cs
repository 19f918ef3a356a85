/*
 * Runs the player character on top of ActorComponent: it swaps between a standing and a crouched
 * collision polygon, owns two melee hitbox bodies, spends and slowly regains HairNergy, applies
 * hurt knockback with controller vibration, and plays sounds from animation events. OnRegister
 * must run first, because it builds both hitboxes and subscribes to the composite entity's
 * animation events. During an attack, KeyFrameReached enables a hitbox on a "hit" frame and loads
 * its duration counter. Update then keeps that hitbox beside the player until the counter runs
 * out. EndOfAnimLoopReached clears IsAttacking, which together with HurtInputDisabledCounter
 * decides IsInputEnabled.
 */
using System;
using IceCream;
using IceCream.Attributes;
using IceCream.Collections;
using IceCream.Farseer;
using IceCream.SceneItems;
using IceCream.Serialization;
using IceCream.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Zenvozo.Gameplay.Collisions;
using Zenvozo.Gameplay.Actors.Enemies;
using Zenvozo.Gameplay.Cutscenes;
using Zenvozo.Input;
using Microsoft.Xna.Framework.Media;

namespace Zenvozo.Gameplay.Actors
{
    [IceComponent("ZenvozoActorComponent")]
    public class ZenvozoActorComponent : ActorComponent
    {
        /// <summary>
        /// Width and height of the whip hitbox rectangle; when IsReverse is set, MoveMustacheEntity
        /// shifts the box left by this width so it sits on the other side of the player.
        /// </summary>
        private Point mustacheWhipSize = new Point(428, 80);
        /// <summary>
        /// Width and height of the hairs hitbox rectangle; it is used both to build the box and to
        /// shift it when IsReverse is set.
        /// </summary>
        private Point hairsAttackSize = new Point(300, 60);
        /// <summary>
        /// Same outline as PolygonData except the top edge starts at y 40 instead of 0, so
        /// crouching lowers the top of the collision shape by 40 units.
        /// </summary>
        private string _crouchedPolygonData;
        /// <summary>
        /// Rotation in radians for the hairs hitbox; MoveHairsEntity negates it when IsReverse is
        /// set, so the box tilts the other way.
        /// </summary>
        private float hairsAngle = -0.8f;
        /// <summary>
        /// Nothing in this class assigns it, so it keeps its default 0 and the whip box is not
        /// rotated on either side.
        /// </summary>
        private float mustacheAngle;
        /// <summary>
        /// Number of updates the whip hitbox stays active; KeyFrameReached reloads it from the
        /// "hit" frame's Duration.
        /// </summary>
        private IceCounter mustacheDurationCounter = new IceCounter(10);
        private IceCounter hairsAttackDurationCounter = new IceCounter(10);
        private IceCounter hairSwitchCounter = new IceCounter(10);
        /// <summary>
        /// Regeneration timer: each time Update sees it finish, it is reset and HairNergy gains one
        /// point.
        /// </summary>
        private IceCounter HairNergyCounter = new IceCounter(3);

        /// <summary>
        /// Both shapes are swapped into CollisionEntity.Geom by OnCrouch, OnCrouchUp and OnJump.
        /// </summary>
        private Vertices _crouchedPolygonVertices;
        /// <summary>
        /// Captured from the geom in OnRegister before any SetVertices call, so it is the shape
        /// built from PolygonData.
        /// </summary>
        private Vertices _normalPolygonVertices;

        public int HairNergy { get; set; }
        public int HairNergyMax { get; set; }

        public CompositeEntity CompositeEntity { get; set; }

        public FarseerEntity MustacheEntity { get; set; }
        public FarseerEntity HairsEntity { get; set; }

        /// <summary>
        /// OnHurt resets it; while its value is above 0, IsInputEnabled is false, and when it
        /// finishes Update restores LimitMaxSpeed.
        /// </summary>
        public IceCounter HurtInputDisabledCounter { get; set; }

        /// <summary>
        /// Set only by OnWinLevel; once true, ChangeStateTo drops every state change so nothing
        /// interrupts the LevelEnd animation.
        /// </summary>
        bool _bossIsDead;

        /// <summary>
        /// When true, the Death animation's "death" key frame neither stops the stench nor plays
        /// the death sound; a hole collision sets it and RestoreInitialValues clears it.
        /// </summary>
        public bool DisableDeathMoan { get; set; }

        /// <summary>
        /// Alternates 0, 1, 0, … on each hit the player survives, so consecutive hits alternate
        /// between two hurt sounds.
        /// </summary>
        int _hurtSfx;

        /// <summary>
        /// Input is blocked for the whole attack animation and for the stun after a hit.
        /// </summary>
        public bool IsInputEnabled { get { return (!IsAttacking && HurtInputDisabledCounter.CurrentValue == 0); } }

        /// <summary>
        /// Reset on every hit; Update keeps the controller vibrating while Decrement returns false
        /// and turns vibration off once it returns true.
        /// </summary>
        public IceCounter HurtVibration { get; set; }

        /// <summary>
        /// Sets the player's defaults: a 10-health cap, a 100-point HairNergy cap, no double jump,
        /// the standing polygon as PolygonData, and a 64-step HurtCounter that is emptied at once.
        /// </summary>
        public ZenvozoActorComponent()
        {
            CollisionType = CollisionType.Player;
            CollisionPolyOffset = new Vector2(-5, -36);
            CanDoubleJump = false;
            IsAttacking = false;
            FlipOverWhenDead = false;
            _crouchedPolygonData = "0 40;80 40;80 206;40 230;0 206";
            PolygonData = "0 0;80 0;80 206;40 230;0 206";
            HurtTintColor = new Color(50, 0, 50);
            HurtCounter.ResetTo(64);
            HurtCounter.Empty();
            HurtInputDisabledCounter = new IceCounter(32, true);
            LockStatesWhenAttacking = true;
            HairNergyMax = 100;
            MaxHealth = 10;
            HurtVibration = new IceCounter(20, true);
            IsReverse = false;
        }

        /// <summary>
        /// Needs the base registration first, because CollisionEntity and Manager are used below.
        /// Owner must be a CompositeEntity, otherwise the cast gives null and the event
        /// subscription throws.
        /// </summary>
        public override void OnRegister()
        {
            base.OnRegister();
            CompositeEntity = (Owner as CompositeEntity);
            CompositeEntity.EndOfAnimLoopReached += EndOfAnimLoopReached;
            CompositeEntity.KeyFrameReached += KeyFrameReached;

            _normalPolygonVertices = CollisionEntity.Geom.LocalVertices;
            // The (-40, -108) offset moves the 80-wide outline so x 0..80 becomes -40..40, and y
            // 40..230 becomes -68..122.
            _crouchedPolygonVertices = Polygon.FromString(_crouchedPolygonData, new Vector2(-40, -108)).Vertices;

            
            // Adds the enemy group to what the player body collides with, so enemy contacts reach
            // OnCollision.
            CollisionEntity.Geom.CollidesWith |= Manager.GetCollisionGroupFromType(CollisionType.Enemy);

            HairsEntity = new FarseerEntity(new Vector2(hairsAttackSize.X / 2, 0));
            HairsEntity.InitFromPolygon(Polygon.FromRectangle(new Rectangle(0, 0, hairsAttackSize.X, hairsAttackSize.Y)));
            HairsEntity.Body.Rotation = hairsAngle;
            HairsEntity.Body.IgnoreGravity = true;
            // Both attack hitboxes go in the PlayerAttack category and collide only with Enemy and
            // FlyingEnemy, not with the level or the player.
            HairsEntity.Geom.CollisionCategories = Manager.GetCollisionGroupFromType(CollisionType.PlayerAttack);
            HairsEntity.Geom.CollidesWith = Manager.GetCollisionGroupFromType(CollisionType.Enemy) | Manager.GetCollisionGroupFromType(CollisionType.FlyingEnemy);


            MustacheEntity = new FarseerEntity(new Vector2(mustacheWhipSize.X / 2, 6));
            MustacheEntity.InitFromPolygon(Polygon.FromRectangle(new Rectangle(0, 0, mustacheWhipSize.X, mustacheWhipSize.Y)));
            MustacheEntity.Body.IgnoreGravity = true;
            MustacheEntity.Body.Rotation = mustacheAngle;
            MustacheEntity.Geom.CollisionCategories = Manager.GetCollisionGroupFromType(CollisionType.PlayerAttack);
            MustacheEntity.Geom.CollidesWith = Manager.GetCollisionGroupFromType(CollisionType.Enemy) | Manager.GetCollisionGroupFromType(CollisionType.FlyingEnemy);
        }

        /// <summary>
        /// Resets per-life state: emptying the two duration counters ends any hitbox timer left
        /// running, and HairNergy refills to HairNergyMax.
        /// </summary>
        public override void RestoreInitialValues()
        {
            base.RestoreInitialValues();

            IsReverse = false;

            mustacheDurationCounter.Empty();
            hairsAttackDurationCounter.Empty();
            HairNergy = HairNergyMax;

            _hurtSfx = 0;
            DisableDeathMoan = false;
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);

            // When the hurt input lock finishes, the speed cap comes back. Attack3 is excluded
            // because ThirdAttack turns the cap off for its lunge.
            if (HurtInputDisabledCounter.Decrement())
            {
                if (CurrentState != ActorStates.Attack3)
                {
                    LimitMaxSpeed = true;
                }
            }
            // Vibration lasts exactly as long as HurtVibration keeps counting after OnHurt resets
            // it.
            if (!HurtVibration.Decrement())
            {
                InputManager.ActivateVibration();
            }
            else
            {
                InputManager.DeactivateVibration();
            }
            

            // Hitbox timers and HairNergy regeneration advance only while the player is alive.
            if (IsAlive) { 
                // While the counter is running, the whip hitbox follows the player every update;
                // once Decrement returns true, the body is disabled.
                if (mustacheDurationCounter.Decrement())
                {
                    MustacheEntity.Body.Enabled = false;
                }
                else
                {
                    MoveMustacheEntity();
                }

                // Same pattern as the whip: the hairs hitbox follows the player until its duration
                // counter finishes.
                if (hairsAttackDurationCounter.Decrement())
                {
                    HairsEntity.Body.Enabled = false;
                }              
                else
                {
                    MoveHairsEntity();
                }

                if (hairSwitchCounter.Decrement())
                {
                    hairSwitchCounter.Reset();
                }

                // Adds one point per finished cycle and clamps at HairNergyMax, so with the
                // default cap of 100 a full refill from 0 takes 100 cycles.
                if (HairNergyCounter.Decrement())
                {
                    HairNergyCounter.Reset();
                    HairNergy += 1;
                    if (HairNergy > HairNergyMax) HairNergy = HairNergyMax;
                }
            }
        }

        /// <summary>
        /// Sets _bossIsDead before anything else, so the LevelEnd animation cannot be replaced by a
        /// later ChangeStateTo. It also clears IsReverse and the horizontal flip, so the end pose
        /// always faces the same way.
        /// </summary>
        public void OnWinLevel()
        {
            _bossIsDead = true;
            IsReverse = false;
            OwnerEntity.FlipHorizontal = false;
            OwnerEntity.PlayAnimation("LevelEnd");
        }

        /// <summary>
        /// Restores the standing shape before the base jump, so a jump started from a crouch does
        /// not keep the shortened polygon in the air.
        /// </summary>
        public override void OnJump()
        {
            if(IsCrouched()) CollisionEntity.Geom.SetVertices(_normalPolygonVertices); 

            base.OnJump();
        }

        public override void OnCrouchUp()
        {
            base.OnCrouchUp();
            CollisionEntity.Geom.SetVertices(_normalPolygonVertices);
        }

        public override void OnCrouch()
        {
            base.OnCrouch();
            CollisionEntity.Geom.SetVertices(_crouchedPolygonVertices);
        }

        /// <summary>
        /// Landing sounds play only in BossFight or InLevel, with the snow variant on level 1. A
        /// player who died in the air is killed here, which completes the case where OnHurt defers
        /// OnDie until the player is on the ground.
        /// </summary>
        public override void OnLand()
        {
            base.OnLand();
            if (GM_Game.Instance.StatesManager.GameState == GameState.BossFight || GM_Game.Instance.StatesManager.GameState == GameState.InLevel)
            {
                if (GM_Game.Instance.CurrentLevel == 1)
                {
                    GM_Game.PlaySound(GlobalSoundEffects.GM_LandingSnow);
                }
                else
                {
                    GM_Game.PlaySound(GlobalSoundEffects.GM_Landing);
                }
            }

            if (!IsAlive)
            {
                OnDie();
            }
        }

        /// <summary>
        /// The Walk animation's step1 frame passes true and step2 passes false; each foot has its
        /// own sound, with snow variants on level 1, and nothing plays while airborne.
        /// </summary>
        public override void OnFootStep(bool leftFoot)
        {
            base.OnFootStep(leftFoot);
            if (IsOnGround)
            {
                if (!leftFoot)
                {
                    if (GM_Game.Instance.CurrentLevel == 1)
                    {
                        GM_Game.PlaySound(GlobalSoundEffects.GM_FootStepSnow1);
                    }
                    else
                    {
                        GM_Game.PlaySound(GlobalSoundEffects.GM_FootStep1);
                    }
                }
                else
                {
                    if (GM_Game.Instance.CurrentLevel == 1)
                    {
                        GM_Game.PlaySound(GlobalSoundEffects.GM_FootStepSnow2);
                    }
                    else
                    {
                        GM_Game.PlaySound(GlobalSoundEffects.GM_FootStep2);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the crouched or standing whip state and places the hitbox right away; the body
        /// itself is enabled later by the animation's "hit" key frame. Costs 10 HairNergy.
        /// </summary>
        public override void PrimaryAttack()
        {
            base.PrimaryAttack();

            if (CurrentState == ActorStates.Crouch || CurrentState == ActorStates.CrouchedIdle) ChangeStateTo(ActorStates.CrouchedAttack1);
            else ChangeStateTo(ActorStates.Attack1);
            
            MoveMustacheEntity();
            IsAttacking = true;
            RemoveHairNergy(10);
        }

        /// <summary>
        /// Same flow as PrimaryAttack for the hairs hitbox, at a cost of 20 HairNergy.
        /// </summary>
        public override void SecondaryAttack()
        {
            base.SecondaryAttack();

            if (CurrentState == ActorStates.Crouch || CurrentState == ActorStates.CrouchedIdle) ChangeStateTo(ActorStates.CrouchedAttack2);
            else ChangeStateTo(ActorStates.Attack2);
           
            MoveHairsEntity();
            IsAttacking = true;
            RemoveHairNergy(20);
        }

        /// <summary>
        /// Works only on the ground. It lunges with an impulse of (-18000, -9000), or (18000,
        /// -9000) when IsReverse is set, and lifts the speed cap until the next hurt lock finishes.
        /// It costs 50 HairNergy, so with 30 left the total drops to -20, which costs 1 health and
        /// clamps HairNergy to 0.
        /// </summary>
        public override void ThirdAttack()
        {
            if (IsOnGround)
            {
                base.ThirdAttack();

                ChangeStateTo(ActorStates.Attack3);
                IsAttacking = true;
                float force = 18000;

                if (!IsReverse)
                {
                    CollisionEntity.Body.ApplyImpulse(new Vector2(-force, -force / 2));
                }
                else
                {
                    CollisionEntity.Body.ApplyImpulse(new Vector2(force, -force / 2));
                }
                LimitMaxSpeed = false;
                RemoveHairNergy(50);               
            }
        }

        /// <summary>
        /// A finished Death loop hands control to the level, and a finished LevelEnd loop starts
        /// the shine effect at (112, -81) from the owner. Any other loop that ends during an attack
        /// clears IsAttacking and forces the crouched or standing idle state with smoothing
        /// disabled.
        /// </summary>
        public void EndOfAnimLoopReached(object sender, EventArgs args)
        {
            CompositeAnimation anim = (sender as CompositeAnimation);
           
            if (anim.Name == "Death")
            {
                
                Level.Current.OnGMDeath();
            }
            else if (anim.Name == "LevelEnd")
            {
                Level.Current.StartShinyFx(Owner.Position+new Vector2(112, -81));
            }
            else
            {
                if (IsAttacking)
                {
                    IsAttacking = false;
                    if(CurrentState == ActorStates.CrouchedAttack1 || CurrentState == ActorStates.CrouchedAttack2)
                        ChangeStateTo(ActorStates.CrouchedIdle, true);
                    else 
                        ChangeStateTo(ActorStates.Idle, true);
                }
            }
        }

        /// <summary>
        /// Dispatches first on the animation name (frame.Parent.Name), then on the key frame name.
        /// "hit" frames enable the matching hitbox for frame.Duration updates, and "sfx" frames
        /// play the attack sound with a random value between -0.1 and 0.1 as its second argument.
        /// </summary>
        public void KeyFrameReached(object sender, EventArgs args)
        {
            CompositeKeyFrame frame = sender as CompositeKeyFrame;
            if (frame.Parent.Name == "Walk")
            {
                if (frame.Name == "step1")
                {
                    OnFootStep(true);
                }
                else if(frame.Name == "step2")
                {
                    OnFootStep(false);
                }
            }

            else if (frame.Parent.Name == "MustacheWhip" || frame.Parent.Name == "CrouchedMustacheWhip")
            {
                if (frame.Name == "hit")
                {
                    MustacheEntity.Body.Enabled = true;
                    mustacheDurationCounter.ResetTo(frame.Duration);
                }
                else if (frame.Name == "sfx")
                {
                    GM_Game.PlaySound(GlobalSoundEffects.GM_MustacheWhip, Randomizer.Float(-0.1f,0.1f));
                }
            }

            else if (frame.Parent.Name == "HairsAttack" || frame.Parent.Name == "CrouchedHairsAttack")
            {
                if (frame.Name == "hit")
                {
                    HairsEntity.Body.Enabled = true;
                    hairsAttackDurationCounter.ResetTo(frame.Duration);
                }
                else if (frame.Name == "sfx")
                {
                    GM_Game.PlaySound(GlobalSoundEffects.GM_HairsAttack, Randomizer.Float(-0.1f, 0.1f));
                }
            }

            else if (frame.Parent.Name == "ArmpitEvasion")
            {
                if (frame.Name == "sfx")
                {
                    GM_Game.PlaySound(GlobalSoundEffects.GM_ArmpitEvasion, Randomizer.Float(-0.1f, 0.1f));
                }
            }
            else if (frame.Parent.Name == "Death")
            {
                if (!DisableDeathMoan && frame.Name == "death")
                {
                    Level.Current.StopStench();
                    GM_Game.PlaySound(GlobalSoundEffects.GM_Death);
                }
            }

        }

        /// <summary>
        /// Once OnWinLevel has run, every state change is ignored, including the return to idle in
        /// EndOfAnimLoopReached.
        /// </summary>
        public override void ChangeStateTo(ActorStates newState, bool disableSmoothing)
        {
            if (!_bossIsDead) base.ChangeStateTo(newState, disableSmoothing);
        }

        /// <summary>
        /// Holes and the boss door are matched by collision category before the Tag checks; those
        /// branches and every tagged geom return false without reaching base.OnCollision.
        /// </summary>
        public override bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Falling into a hole kills outright: health goes to 0, the death moan is suppressed,
            // and the death timeout restarts.
            if (geom2.CollisionCategories == Manager.GetCollisionGroupFromType(CollisionType.Hole))
            {
                Level.Current.StopStench();
                Health = 0;
                DisableDeathMoan = true;               
                _deathTimeoutCounter.Reset();
                return false;
            }

            if (geom2.CollisionCategories == Manager.GetCollisionGroupFromType(CollisionType.BossDoor))
            {               
                Level.Current.TeleportToBoss();
                CollisionEntity.Body.LinearVelocity = Vector2.Zero;
                return false;
            }

            // Live enemies hurt by their CollisionPower. Projectiles are always disabled, and hurt
            // by their owner's AttackPower when that owner is alive. A tagged contact returns
            // false whether or not damage was dealt.
            if (geom2.Tag != null)
            {
                if (geom2.Tag is ActorComponent)
                {
                    ActorComponent actor = geom2.Tag as ActorComponent;
                    if (actor.CollisionType == CollisionType.Enemy && actor.IsAlive)
                    {
                        if (CanBeHurt)
                        {
                            // The angle points from the player to the other geom: an enemy
                            // directly to the right gives 0, which OnHurt turns into a (-12000,
                            // -12000) knockback away from it.
                            float angle = (geom2.Position - geom1.Position).Angle();
                            Hurt(actor.CollisionPower, angle);
                        }
                        return false;
                    }

                }
                else if (geom2.Tag is ProjectileComponent)
                {
                    ProjectileComponent projectile = geom2.Tag as ProjectileComponent;
                    ActorComponent actor = projectile.Tag as ActorComponent;
                    projectile.Disable();
                    if (actor.IsAlive)
                    {
                        if (CanBeHurt)
                        {
                            float angle = (geom2.Position - geom1.Position).Angle();
                            Hurt(actor.AttackPower, angle);
                        }                        
                        return false;
                    }
                }
                return false;
            }

            return base.OnCollision(geom1, geom2, contactList);
        }

        /// <summary>
        /// HurtVibration is reset even on a fatal hit. A surviving player loses all velocity,
        /// impulse and force before the knockback, so earlier motion does not add to it.
        /// </summary>
        public override void OnHurt(float damageAngle)
        {
            base.OnHurt(damageAngle);
            HurtVibration.Reset();
            if (IsAlive)
            {
                LimitMaxSpeed = false;
                HurtInputDisabledCounter.Reset();
                CollisionEntity.Body.LinearVelocity = Vector2.Zero;
                CollisionEntity.Body.ClearImpulse(); 
                CollisionEntity.Body.ClearForce();
                float force = 12000;
                // Angles in (-π/2, π/2], meaning a source on the right, push toward -X; any other
                // angle, such as π for a source on the left, pushes with (12000, -12000).
                if (damageAngle <= MathHelper.PiOver2 && damageAngle > -MathHelper.PiOver2)
                    CollisionEntity.Body.ApplyImpulse(new Vector2(-force, -force));
                else
                    CollisionEntity.Body.ApplyImpulse(new Vector2(force, -force));

                switch (_hurtSfx)
                {
                    case 0:
                        GM_Game.PlaySound(GlobalSoundEffects.GM_Hurt2);
                        break;
                    case 1:
                        GM_Game.PlaySound(GlobalSoundEffects.GM_Hurt3);
                        break;
                }
                // Advances 0 → 1 → 0 so the two hurt sounds take turns.
                _hurtSfx = (++_hurtSfx)%2;
                
            }
            else
            {
                // A fatal hit in the air waits for OnLand to call OnDie.
                if (IsOnGround)
                    OnDie();
            }
        }

        /// <summary>
        /// Stops the music track and plays the death music as a sound effect before the base death
        /// handling.
        /// </summary>
        public override void OnDie()
        {
            MediaPlayer.Stop();
            GM_Game.PlaySound(GlobalSoundEffects.GM_DeathMusic);
            base.OnDie();
        }

        /// <summary>
        /// Standing and facing forward, the hitbox sits at (10, -46) from the collision geom. A
        /// crouched hairs attack adds 42 to Y. When IsReverse is set, a standing attack moves to
        /// (10 - 300 + 82, -46 - 216) = (-208, -262) and the rotation is negated.
        /// </summary>
        private void MoveHairsEntity()
        {
            Vector2 offset = new Vector2(10, -46);

            if (CurrentState == ActorStates.CrouchedAttack2) offset.Y += 42;

            if (IsReverse)
            {
                offset.X -= hairsAttackSize.X;
                offset += new Vector2(82, -216);
                HairsEntity.Body.Rotation = -hairsAngle;
            }
            else
            {
                HairsEntity.Body.Rotation = hairsAngle;
            }

            HairsEntity.Position = CollisionEntity.Geom.Position + offset;
        }

        /// <summary>
        /// The offset starts at (10, -46), and a crouched whip adds 42 to Y. When IsReverse is set,
        /// X becomes 10 - 428 = -418, so the box extends to the player's other side.
        /// </summary>
        private void MoveMustacheEntity()
        {
            Vector2 offset = new Vector2(10, -46);

            if (CurrentState == ActorStates.CrouchedAttack1) offset.Y += 42;

            if (IsReverse)
            {
                offset.X -= mustacheWhipSize.X;
                MustacheEntity.Body.Rotation = -mustacheAngle;
            }
            else
            {
                MustacheEntity.Body.Rotation = mustacheAngle;
            }
            MustacheEntity.Position = CollisionEntity.Geom.Position + offset;
        }

        /// <summary>
        /// Overdrawing costs health instead of failing: with 15 left, a 20-point cost gives -5, so
        /// the player is hurt for 1 and HairNergy clamps to 0. The hurt angle is 0, or π when
        /// IsReverse is set, so by OnHurt's rule the knockback goes toward -X or +X respectively.
        /// </summary>
        public void RemoveHairNergy(int amount)
        {
            HairNergy -= amount;
            if (HairNergy < 0)
            {
                if (CanBeHurt)
                {
                    if(!IsReverse)
                        Hurt(1, 0);
                    else
                        Hurt(1, MathHelper.Pi);
                }
                HairNergy = 0;
            }
        }
    }
}
