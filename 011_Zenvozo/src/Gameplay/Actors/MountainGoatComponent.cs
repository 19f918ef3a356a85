/*
 * A ground enemy that walks and jumps on every AI update and paces around the player, turning back
 * whenever it gets more than 600 units away on either side.
 */
using IceCream;
using IceCream.Attributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zenvozo.Gameplay.Actors
{
    [IceComponent("MountainGoatComponent")]
    public class MountainGoatComponent : EnemyComponent
    {
        private bool _isGoingBack;

        public MountainGoatComponent()
        {
            CollisionPolyOffset = new Vector2(-20f, -12f);
            PolygonData = "0 0;180 0;180 136;120 170;60 136";
            MaxHealth = 1;
        }

        public override void RestoreInitialValues()
        {
            base.RestoreInitialValues();
            _isGoingBack = false;
        }

        #region Updates

        public override void UpdateAI(Vector2 playerPos)
        {
            base.UpdateAI(playerPos);

            // Moves in the direction left by the previous update; a turn decided below takes
            // effect on the next call.
            DoWalk(_isGoingBack);
            Jump(false);

            // With the goat at X 1000 and the player at 300, the gap is 700, so going back becomes
            // false and IsReverse true, heading toward the player; within 600 either way the
            // direction is kept.
            if (Owner.Position.X - playerPos.X > 600)
            {
                _isGoingBack = false;
            }
            else if (playerPos.X - Owner.Position.X > 600)
            {
                _isGoingBack = true;
            }

            IsReverse = !_isGoingBack;
        }

        public override void OnActivation()
        {
            base.OnActivation();

            GM_Game.PlaySound(GlobalSoundEffects.MountainGoatActivation, Randomizer.Float(-0.1f, 0.0f));
        }

        #endregion
    }
}
