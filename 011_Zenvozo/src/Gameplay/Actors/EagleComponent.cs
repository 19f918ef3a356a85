/*
 * A flying enemy that always moves toward negative X. It swoops down once when it gets close to
 * the player, climbs back up, and switches itself off once the player has left it far behind.
 */
using IceCream;
using IceCream.Attributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zenvozo.Gameplay.Actors
{
    [IceComponent("EagleComponent")]
    public class EagleComponent : EnemyComponent
    {
        /// <summary>
        /// Set on the first sighting so the sound and swoop happen only once; RestoreInitialValues
        /// clears it so they can replay.
        /// </summary>
        private bool _gmSpotted;

        public EagleComponent()
        {
            CollisionPolyOffset = new Vector2(8f, 0f);
            PolygonData = "0 0;180 0;180 60;0 60";
            MaxHealth = 1;
            ActivationDistance = new Vector2(1000f, 400f);
            IsFlying = true;
        }

        public override void RestoreInitialValues()
        {
            base.RestoreInitialValues();
            _gmSpotted = false;
        }

        #region Updates

        public override void UpdateAI(Vector2 playerPos)
        {
            base.UpdateAI(playerPos);

            // Holds whenever the eagle is at most 400 ahead of the player, including when it is
            // already behind.
            if (!_gmSpotted && Owner.Position.X - playerPos.X <= 400)
            {
                GM_Game.PlaySound(GlobalSoundEffects.EagleActivation, Randomizer.Float(-0.1f, 0.0f));
                _gmSpotted = true;
                FlyDown();
            }

            DoWalk(false);
            IsReverse = true;

            var dist = Owner.Position.X - playerPos.X;
            // Disables the eagle when it is more than 1280 behind: at X 500 with the player at
            // 1900, dist is -1400.
            if (dist < -1280f)
            {
                Disable();
            }
        }

        public override void OnFlyDownDone()
        {
            base.OnFlyDownDone();
            FlyUp();
        }
        #endregion
    }
}
