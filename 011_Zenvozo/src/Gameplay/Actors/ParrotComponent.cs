/*
 * Runs a flying enemy that plays a sound on activation, drops one projectile when it reaches the
 * player horizontally, keeps flying past, and disables itself once far behind.
 */
#region Using Directives

using Microsoft.Xna.Framework;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;

using IceCream;
using IceCream.Attributes;
using IceCream.ComponentSystem;
using IceCream.Components;
using IceCream.Farseer;
using IceCream.SceneItems;
using IceCream.SceneItems.Controllers;

#endregion

namespace Zenvozo.Gameplay.Actors
{
  [IceComponent("ParrotComponent")]
  public class ParrotComponent : EnemyComponent
  {
    private bool _gmSpotted;

    public ParrotComponent()
    {
      CollisionPolyOffset = new Vector2(8, 0);
      PolygonData = "0 0;180 0;180 60;0 60";
      MaxHealth = 1;
      ActivationDistance = new Vector2(950.0f, 400.0f);
      IsFlying = true;
    }

    public override void RestoreInitialValues()
    {
      base.RestoreInitialValues();
      _gmSpotted = false;
    }

    /// <summary>
    /// Fires once per life when the parrot is at most 35 units right of the player or anywhere to
    /// its left. The shot leaves from its own position at angle 0, and _gmSpotted blocks further
    /// shots until RestoreInitialValues. The parrot is disabled once it is more than 1280 units
    /// left of the player.
    /// </summary>
    public override void UpdateAI(Vector2 playerPos)
    {
      base.UpdateAI(playerPos);

      // Check if we should launch a projectile
      if (!_gmSpotted && (Owner.Position.X - playerPos.X) <= 35.0f)
      {
        // Fire
        Level.Current.EnemyProjectilesManager.FireNewProjectile(this, Owner.Position, 0.0f);
        _gmSpotted = true;
      }

      // Pass by
      DoWalk(false);
      IsReverse = true;
      float tmpDist = Owner.Position.X - playerPos.X;
      if(tmpDist < -1280.0f)
      {
        Disable();
      }
    }

    public override void OnActivation()
    {
      Zenvozo.GM_Game.PlaySound(GlobalSoundEffects.ParrotActivation, Randomizer.Float(-0.1f, 0.0f));
      base.OnActivation();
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
