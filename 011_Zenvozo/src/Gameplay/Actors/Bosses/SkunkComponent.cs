/*
 * Runs a skunk boss that walks between two walls and fires projectiles at the player on animation
 * key frames. Patterns 0 and 2 walk one way until a left collision switches to pattern 1. Pattern
 * 1 walks the other way until a right collision switches to pattern 2. Each switch sets a 60-count
 * pause, after which BossComponent calls OnNewPattern, which makes the skunk shout or sometimes
 * jump.
 */
using System;

using FarseerGames.FarseerPhysics.Collisions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using IceCream;
using IceCream.Attributes;
using IceCream.ComponentSystem;
using IceCream.Components;
using IceCream.SceneItems;
using IceCream.SceneItems.Controllers;
using IceCream.Farseer;

using Zenvozo.Gameplay.Actors.Enemies;

namespace Zenvozo.Gameplay.Actors.Bosses
{
  [IceComponent("SkunkComponent")]
  public class SkunkComponent : BossComponent
  {
    public ProjectilesManager ProjectilesManager
    {
      get;
      set;
    }

    /// <summary>
    /// Later assignments win, so MaxHealth ends at 22, MaxMoveSpeed at 260 and JumpPower at 580 ×
    /// Mass.
    /// </summary>
    public SkunkComponent()
    {
      PolygonData = "0 0;150 0;150 80;75 86;0 80";
      CollisionPolyOffset = new Vector2(0, 4);
      MaxHealth = 30;
      WaitCounter.ResetTo(60);
      JumpPower += 1500.0f;
      MaxHealth = 22;
      HurtCounter.ResetTo(25);

      JumpPower = 580.0f * Mass;
      MaxMoveSpeed = 180.0f;
      AttackPower = 2;
      CollisionPower = 1;
      MaxMoveSpeed = 260.0f;
    }

    public override void OnRegister()
    {
      base.OnRegister();
      OwnerEntity.KeyFrameReached += new EventHandler(OnKeyFrameReached);
    }

    /// <summary>
    /// The sound played depends on the key frame name. An "attack" frame reached while the skunk is
    /// activated also fires a boss projectile from the skunk toward the player's current position.
    /// </summary>
    public void OnKeyFrameReached(object sender, EventArgs events)
    {
      CompositeKeyFrame kf = sender as CompositeKeyFrame;
      if (kf.Name == "roar")
      {
        GM_Game.PlaySound(GlobalSoundEffects.SkunkIntro);
      }
      else if (kf.Name == "death")
      {
        GM_Game.PlaySound(GlobalSoundEffects.SkunkDeath);
      }
      else if (kf.Name == "attack" && Activated)
      {
        GM_Game.PlaySound(GlobalSoundEffects.SkunkAttack, Randomizer.Float(-0.4f, 0.4f));

        // Launch a projectile
        Vector2 dir = Level.Current.Zenvozo.Owner.Position - Owner.Position;
        Level.Current.BossProjectilesManager.FireNewProjectile(this, OwnerEntity.Position, dir.Angle());
      }
    }

    protected override void OnCollisionLeft()
    {
      // Only patterns 0 and 2 react here, so repeated left contacts during pattern 1 do not reset
      // the pause.
      if (AttackPattern == 0 || AttackPattern == 2)
      {
        IsReverse = false;
        AttackPattern = 1;
        WaitCounter.ResetTo(60); // Pause for a bit, to be more fair
      }
    }

    protected override void OnCollisionRight()
    {
      if (AttackPattern == 1)
      {
        IsReverse = true;
        AttackPattern = 2;
        WaitCounter.ResetTo(60); // Pause for a bit, to be more fair
      }
    }
    
    /// <summary>
    /// Pattern 0 always shouts. Later patterns jump when the random draw from 0–290 is below 130,
    /// which is roughly 45% of the time, and shout otherwise.
    /// </summary>
    protected override void OnNewPattern()
    {
      if (AttackPattern > 0)
      {
        // Ah, a random jump?
        if (Randomizer.Integer(0, 290) < 130)
        {
          Jump(false);
        }
        else
        {
          GM_Game.PlaySound(GlobalSoundEffects.SkunkShout);
        }
      }
      else
      {
        GM_Game.PlaySound(GlobalSoundEffects.SkunkShout);
      }     
    }

    public override void UpdatePattern()
    {
      if (AttackPattern == 0 || AttackPattern == 2)
      {
        IsReverse = true;
        DoWalk(false);
      }
      else if (AttackPattern == 1)
      {
        IsReverse = false;
        DoWalk(true);
      }
    }
  }
}
