/*
 * Defines a boss that cycles through three values of AttackPattern. In pattern 0 it walks with
 * IsReverse true and jumps, until a left collision moves it to 1. In pattern 1 it walks with
 * IsReverse false and jumps, until a right collision moves it to 2. In pattern 2 it punches. The
 * punch uses a separate static physics rectangle, PunchEntity, that follows the body each Update
 * and is enabled between the "hit" and "hit_end" key frames of the Punch animation. When that
 * animation ends, the pattern returns to 0 and the punch rectangle is switched off.
 */
using Microsoft.Xna.Framework;
using IceCream;
using IceCream.Attributes;
using IceCream.Drawing;
using FarseerGames.FarseerPhysics.Factories;
using IceCream.Farseer;
using IceCream.SceneItems;
using Zenvozo.Gameplay.Platforms;
using Zenvozo.Gameplay.Collisions;


namespace Zenvozo.Gameplay.Actors
{
    [IceComponent("YetiComponent")]
    public class YetiComponent : BossComponent
    {
        public FarseerEntity PunchEntity
        {
            get;
            set;
        }

        /// <summary>
        /// MaxHealth and JumpPower are assigned more than once; the last assignments win, leaving
        /// 30 health and 500 times Mass jump power.
        /// </summary>
        public YetiComponent() : base()
        {
            PolygonData = "0 0;140 0;140 316;70 332;0 316";
            CollisionPolyOffset = new Vector2(0, 9 );
            MaxHealth = 30;
            WaitCounter.ResetTo( 60 );
            JumpPower += 1500;
            MaxHealth = 30;
            HurtCounter.ResetTo( 25 );
            JumpPower = 500 * Mass;
            MaxMoveSpeed = 180;
            AttackPower = 1;
        }

        public override void OnRegister()
        {
            base.OnRegister();

            OwnerEntity.KeyFrameReached += OnKeyFrameReached;
            // Builds the punch hitbox: a 200 by 40 static rectangle offset by -130 on X. It sits
            // in the enemy category, collides only with the player, carries this component as its
            // Tag, and stays disabled until the hit key frame.
            PunchEntity = new FarseerEntity( new Vector2( -130, 0 ) );
            PunchEntity.InitFromPolygon( Polygon.FromRectangle( new Rectangle( 0, 0, 200, 40 ) ));
            PunchEntity.Geom.CollisionCategories = Manager.GetCollisionGroupFromType( CollisionType.Enemy );
            PunchEntity.Geom.CollidesWith = Manager.GetCollisionGroupFromType( CollisionType.Player );
            PunchEntity.SetStatic();
            PunchEntity.Position = CollisionEntity.Body.Position;
            PunchEntity.Geom.Tag = this;
            PunchEntity.Body.Enabled = false;
        }

        public override void RestoreInitialValues()
        {
            base.RestoreInitialValues();

            // PunchEntity is only created in OnRegister, so it is still null if values are
            // restored before registration.
            if ( PunchEntity != null )
            {
                PunchEntity.Body.Enabled = false;
            }
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            // The punch rectangle is static and never moves on its own, so it is placed on the
            // body every frame.
            PunchEntity.Position = CollisionEntity.Body.Position;
        }

        public override void UpdateAI( Vector2 playerPos )
        {
            base.UpdateAI( playerPos );
        }

        protected override void OnCollisionLeft()
        {
            // Only pattern 0 advances here, so a left collision in any other pattern is ignored.
            // Each switch resets WaitCounter to 120.
            if ( AttackPattern == 0 )
            {
                IsReverse = false;
                AttackPattern = 1;
                WaitCounter.ResetTo( 120 );
            }
        }

        protected override void OnCollisionRight()
        {
            if ( AttackPattern == 1 )
            {
                IsReverse = true;
                AttackPattern = 2;
                WaitCounter.ResetTo( 120 );
            }
        }
        
        public override void UpdatePattern()
        {
            if ( AttackPattern == 0 )
            {
                IsReverse = true;
                DoWalk( false );
                Jump( false );
            }
            else if ( AttackPattern == 1 )
            {
                IsReverse = false;
                DoWalk( true );
                Jump( false );
            }
            else if ( AttackPattern == 2 )
            {
                IsReverse = true;
                PrimaryAttack();
            }
        }

        public override void PrimaryAttack()
        {
            // IsAttacking stops repeated calls during pattern 2 from restarting the punch.
            // LimitMaxSpeed stays off until the Punch animation ends.
            if ( !IsAttacking )
            {
                base.PrimaryAttack();
                LimitMaxSpeed = false;
                IsAttacking = true;
                OwnerEntity.PlayAnimation( "Punch" );
            }
        }

        public override void OnAnimEnded( CompositeAnimation anim )
        {
            base.OnAnimEnded( anim );

            if ( anim.Name == "Punch" )
            {
                AttackPattern = 0;
                LimitMaxSpeed = true;
                PunchEntity.Body.Enabled = false;
            }
        }

        public void OnKeyFrameReached( object sender , System.EventArgs events )
        {
            CompositeKeyFrame item = sender as CompositeKeyFrame;

            // "hit" enables the punch and pushes the body with a -20000 impulse on X. "hit_end"
            // disables the punch. "roar" only plays the intro sound.
            if ( item.Name == "hit" )
            {
                GM_Game.PlaySound( GlobalSoundEffects.YetiAttack );
                PunchEntity.Body.Enabled = true;
                CollisionEntity.Body.ApplyImpulse( new Vector2(-20000 , 0 ) );
            }
            else if ( item.Name == "hit_end" )
            {
                PunchEntity.Body.Enabled = false;
            }
            else if ( item.Name == "roar" )
            {
                GM_Game.PlaySound( GlobalSoundEffects.YetiIntro );
            }
        }

        public override void OnHurt( float damageAngle )
        {
            base.OnHurt( damageAngle );

            // A killing blow can land mid-punch, so the hitbox is switched off once the yeti is no
            // longer alive.
            if ( !IsAlive)
            {
                PunchEntity.Body.Enabled = false;
            }
        }

        public override void OnDie()
        {
            base.OnDie();

            GM_Game.PlaySound( GlobalSoundEffects.YetiDeath );
        }

        public override void OnLand()
        {
            base.OnLand();

            GM_Game.PlaySound( GlobalSoundEffects.YetiLanding );
        }
    }
}
