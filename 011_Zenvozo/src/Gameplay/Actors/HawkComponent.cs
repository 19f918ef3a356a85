/*
 * Runs a flying enemy that swoops once it is close to the player, climbs back up, keeps flying
 * past, and disables itself once far behind.
 */
using Microsoft.Xna.Framework;

using IceCream;
using IceCream.Attributes;
using IceCream.ComponentSystem;
using IceCream.Components;
using IceCream.SceneItems;
using IceCream.SceneItems.Controllers;

using FarseerGames.FarseerPhysics.Collisions;

namespace Zenvozo.Gameplay.Actors
{
  [IceComponent("HawkComponent")]
  public class HawkComponent : EnemyComponent
  {
    private bool _gmSpotted;

    public HawkComponent()
    {
      CollisionPolyOffset = new Vector2(8, 0);
      PolygonData = "0 0;180 0;180 60;0 60";
      MaxHealth = 2;
      ActivationDistance = new Vector2(1000.0f, 400.0f);
      IsFlying = true;
    }

    public override void RestoreInitialValues()
    {
      base.RestoreInitialValues();
      _gmSpotted = false;
    }

    /// <summary>
    /// The swoop triggers once per life when the hawk is at most 400 units right of the player or
    /// anywhere to its left. For example, a player at 1000 and a hawk at 1350 give 350. The hawk is
    /// disabled once it is more than 1280 units left of the player.
    /// </summary>
    public override void UpdateAI(Vector2 playerPos)
    {
      base.UpdateAI(playerPos);

      // Check if we should swoop down
      if (!_gmSpotted && (Owner.Position.X - playerPos.X) <= 400.0f)
      {
        GM_Game.PlaySound(GlobalSoundEffects.EagleActivation, Randomizer.Float(-0.1f, 0.0f));
        _gmSpotted = true;
        FlyDown();
      }

      // Pass by
      DoWalk(false);
      IsReverse = true;
      float tmpDist = Owner.Position.X - playerPos.X;
      if (tmpDist < -1280.0f)
      {
        Disable();
      }
    }

    /// <summary>
    /// Each finished dive is followed by a climb back up.
    /// </summary>
    public override void OnFlyDownDone()
    {
      base.OnFlyDownDone();
      FlyUp();
    }
  }
}
