/*
 * Drives a bear enemy. It walks, launches one attack the first time the player comes within 400
 * units on the X axis, and jumps when the attack animation ends. Its walking direction changes
 * only when the horizontal gap exceeds 400 units either way, so inside that band the bear keeps
 * its current direction.
 */
using System;
using IceCream;
using IceCream.Attributes;
using Zenvozo.Shaders;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zenvozo.Gameplay.Levels;

namespace Zenvozo.Gameplay.Actors
{
    [IceComponent("BearComponent")]
    public class BearComponent : EnemyComponent
    {
        public const string ATTACK = "Attack";

        private bool _isGoingBack;
        private bool _gmSpotted;

        public BearComponent()
        {
            this.CollisionPolyOffset = new Vector2(0, 29);
            // Collision polygon of five "x y" points separated by semicolons, placed with the (0,
            // 29) offset set above.
            this.PolygonData = "0 0;220 0;220 160;110 182;0 160";
            this.MaxHealth = 3;
            this.FlipOverWhenDead = false;
            this.LockStatesWhenAttacking = true;
            this.JumpPower = 300 * this.Mass;
            this.DieOnLand = true;
        }

        public override void OnRegister()
        {
            base.OnRegister();
            OwnerEntity.KeyFrameReached += OnKeyFrameReached;
        }

        public override void RestoreInitialValues()
        {
            base.RestoreInitialValues();
            // Clearing _gmSpotted lets the single attack fire again after a reset.
            this._gmSpotted = false;
            this._isGoingBack = false;
        }

        public override void UpdateAI(Vector2 playerPos)
        {
            base.UpdateAI(playerPos);

            if (!this.IsAttacking)
            {
                DoWalk(this._isGoingBack);
            }

            // Owner X minus player X is also at most 400 when the player is to the right of the
            // bear, so the attack fires whether the player is ahead or behind.
            if (!this._gmSpotted && Owner.Position.X - playerPos.X <= 400)
            {
                this._gmSpotted = true;
                this.PrimaryAttack();
            }

            // Example: with the bear at 1000 and the player at 500 the gap is 500, so it stops
            // going back. With the player at 1500 the other branch sees 500, so it goes back.
            // Anywhere from 600 to 1400 the flag is kept as it was.
            if (Owner.Position.X - playerPos.X > 400)
            {
                this._isGoingBack = false;
            }
            else if (playerPos.X - Owner.Position.X > 400)
            {
                this._isGoingBack = true;
            }

            this.IsReverse = !this._isGoingBack;
        }

        public override void OnAnimEnded(object sender, EventArgs eventArgs)
        {
            var s = sender as CompositeAnimation;
            // Only the end of the Attack animation clears IsAttacking, which lets UpdateAI resume
            // walking, and starts the jump.
            if (s.Name == ATTACK)
            {
                IsAttacking = false;
                this.Jump(false);
            }
        }

        public void OnKeyFrameReached(object sender, EventArgs eventArgs)
        {
            var s = sender as CompositeKeyFrame;
            if (s.Name == ATTACK)
            {
                GM_Game.PlaySound(GlobalSoundEffects.BearAttack, Randomizer.Float(-0.1f, 0));
            }
        }

        public override void OnDie()
        {
            base.OnDie();
            GM_Game.PlaySound(GlobalSoundEffects.BearDeath);
        }

        public override void PrimaryAttack()
        {
            base.PrimaryAttack();
            IsAttacking = true;
            this.OwnerEntity.PlayAnimation(BearComponent.ATTACK);
        }
    }
}
