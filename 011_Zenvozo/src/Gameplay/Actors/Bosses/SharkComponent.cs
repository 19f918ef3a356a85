/*
 * Drives a flying shark boss as a cycle keyed on AttackPattern. Patterns 0, 2 and 4 swim left and
 * 1 and 3 swim right, and hitting the matching wall flips direction and advances the pattern.
 * Patterns 2 and 3 start with a dive that flies back up when done, and pattern 5 fires the laser.
 * A separate static beam body is switched on and off by the Laser animation's keyframes and copies
 * its rotation. The laser's end sends the cycle back to pattern 1.
 */
using System;
using Microsoft.Xna.Framework;
using IceCream;
using IceCream.SceneItems;
using IceCream.Attributes;
using IceCream.Farseer;
using Zenvozo.Gameplay.Collisions;
using IceCream.Common;

namespace Zenvozo.Gameplay.Actors.Bosses
{
    [IceComponent("SharkComponent")]
    public class SharkComponent : BossComponent
    {
        public FarseerEntity PunchEntity { get; set; }

        /// <summary>
        /// Sets a 270 by 100 collision box, 30 health and the wait and hurt timers, and scales
        /// JumpPower by Mass. IsFlying is set, and DieOnLand is false.
        /// </summary>
        public SharkComponent()
            : base()
        {
            this.PolygonData = "0 0;270 0;270 100;0 100";
            this.CollisionPolyOffset = new Vector2(0.0f, 0.0f);
            this.MaxHealth = 30;
            this.WaitCounter.ResetTo(60);
            this.JumpPower += 1500.0f;
            this.MaxHealth = 30;
            this.HurtCounter.ResetTo(25);
            this.JumpPower = 500.0f * this.Mass;
            this.MaxMoveSpeed = 180.0f;
            this.AttackPower = 1;
            this.IsFlying = true;
            this.FlipOverWhenDead = true;
            this.DieOnLand = false;
        }

        public override void OnRegister()
        {
            base.OnRegister();

            // Keyframe events from the owner's animations decide when the beam is active and which
            // sounds play.
            this.OwnerEntity.KeyFrameReached += new EventHandler(OnKeyFrameReached);

            // The beam is a 1224 by 40 rectangle, and the X of 612 passed to the constructor is
            // half of 1224. It hits only the Player category and starts disabled.
            this.PunchEntity = new FarseerEntity(new Vector2(612.0f, 0.0f));
            this.PunchEntity.InitFromPolygon(IceCream.SceneItems.Polygon.FromRectangle(new Rectangle(0, 0, 1224, 40)));
            this.PunchEntity.Geom.CollisionCategories = Manager.GetCollisionGroupFromType(CollisionType.Enemy);
            this.PunchEntity.Geom.CollidesWith = Manager.GetCollisionGroupFromType(CollisionType.Player);
            this.PunchEntity.SetStatic();
            this.PunchEntity.Position = this.CollisionEntity.Body.Position;
            // Tags the beam geometry with this component, so a contact with the beam can be traced
            // back to the shark.
            this.PunchEntity.Geom.Tag = this;
            this.PunchEntity.Body.Enabled = false;
        }

        public override void RestoreInitialValues()
        {
            base.RestoreInitialValues();
            // PunchEntity stays null until OnRegister creates it, so a restore before registration
            // skips the beam.
            if (this.PunchEntity != null)
            {
                this.PunchEntity.Body.Enabled = false;
            }
        }

        public override void OnAnimEnded(CompositeAnimation anim)
        {
            base.OnAnimEnded(anim);

            // Only the Laser animation restarts the cycle. It goes to pattern 1 rather than 0,
            // with a longer 140 wait, so later cycles start by swimming right.
            if (anim.Name == "Laser")
            {
                this.AttackPattern = 1;
                this.WaitCounter.ResetTo(140);
                this.ForceStateTo(ActorStates.Idle);
            }
        }

        public void OnKeyFrameReached(object sender, EventArgs events)
        {
            // Expects the sender to be the keyframe that was reached, and dispatches on its name.
            CompositeKeyFrame keyframe = sender as CompositeKeyFrame;
            if (keyframe.Name == "Fire")
            {
                GM_Game.PlaySound(GlobalSoundEffects.SharkAttack);
                // Each Fire keyframe moves the beam to the shark's current position before
                // enabling it, and FireEnd disables it again.
                this.PunchEntity.Body.Position = this.OwnerEntity.Position;
                this.PunchEntity.Body.Enabled = true;
            }
            else if (keyframe.Name == "FireEnd")
            {
                this.PunchEntity.Body.Enabled = false;
            }
            else if (keyframe.Name == "roar")
            {
                GM_Game.PlaySound(GlobalSoundEffects.SharkIntro);
            }
            else if (keyframe.Name == "death")
            {
                GM_Game.PlaySound(GlobalSoundEffects.SharkShout, 0.7f);
            }
        }

        public override void OnFlyDownDone()
        {
            base.OnFlyDownDone();
            // Turns every completed dive straight into a climb, so patterns 2 and 3 make a
            // down-and-up swoop.
            this.FlyUp();
        }

        protected override void OnCollisionLeft()
        {
            // Reaching the left wall advances 0 to 1, 2 to 3 and 4 to 5, reverses direction and
            // waits 60.
            if (this.AttackPattern == 0 || 
                this.AttackPattern == 2 ||
                this.AttackPattern == 4)
            {
                this.IsReverse = false;
                this.AttackPattern++;
                this.WaitCounter.ResetTo(60);
            }
        }

        protected override void OnCollisionRight()
        {
            // Reaching the right wall advances 1 to 2 and 3 to 4. Pattern 5 is not advanced here
            // because it ends through the Laser animation.
            if (this.AttackPattern == 1 ||
                this.AttackPattern == 3)
            {
                this.IsReverse = true;
                this.AttackPattern++;
                this.WaitCounter.ResetTo(60);
            }
        }

        protected override void OnNewPattern()
        {
            // Example: reaching the left wall in pattern 2 gives pattern 3, and this call then
            // dives with a shout. Pattern 5 fires the laser instead of swimming.
            if (this.AttackPattern == 2 ||
                this.AttackPattern == 3)
            {
                this.FlyDown();
                GM_Game.PlaySound(GlobalSoundEffects.SharkShout);
            }
            if (this.AttackPattern == 5)
            {
                this.PrimaryAttack();
            }
        }

        public override void UpdatePattern()
        {
            if (this.AttackPattern == 0 ||
                this.AttackPattern == 2 ||
                this.AttackPattern == 4)
            {
                this.IsReverse = true;
                this.DoWalk(false);
            }
            else if (this.AttackPattern == 1 ||
                this.AttackPattern == 3)
            {
                this.IsReverse = false;
                this.DoWalk(true);
            }
        }

        public override void UpdateAI(Vector2 playerPos)
        {
            base.UpdateAI(playerPos);

            // While the beam is live during the laser, its rotation copies the animated Laser item
            // on every update, so the hit area sweeps with the visual.
            if (AttackPattern == 5 && PunchEntity.Body.Enabled)
            {
                SceneItem item = this.OwnerEntity.SceneItemBank["Laser"];
                this.PunchEntity.Body.Rotation = item.Rotation;
            }
        }

        public override void PrimaryAttack()
        {
          
            // IsAttacking is set here, and the end of the Laser animation is handled by
            // OnAnimEnded.
            this.IsAttacking = true;
            this.OwnerEntity.PlayAnimation("Laser");
        }
    }
}
