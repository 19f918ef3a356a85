/*
 * Drives a boss enemy through an intro and then an AI loop based on patterns. Update starts the
 * "Intro" animation once the player is within ActivationDistance.X horizontally. When that
 * animation loop ends, OnAnimEnded activates the boss, notifies the level, sets a 120-count wait
 * and forces the idle state. While the boss is active and alive, UpdateAI waits on WaitCounter,
 * calls OnNewPattern once for each change of AttackPattern, and calls UpdatePattern whenever no
 * attack is running. Subclasses fill these hooks and change AttackPattern themselves.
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

namespace Zenvozo.Gameplay.Actors
{
  [IceComponent("BossComponent")]
  public class BossComponent : ActorComponent
  {
    public virtual bool Activated
    {
      get;
      set;
    }

    public Vector2 ActivationDistance
    {
      get;
      set;
    }

    public Vector2 DeactivationDistance
    {
      get;
      set;
    }

    /// <summary>
    /// Holds the last pattern that OnNewPattern ran for. It is set to -1 by RestoreInitialValues,
    /// so the first pattern, 0, still counts as new.
    /// </summary>
    int _previousAttackPattern;
    public int AttackPattern
    {
      get;
      set;
    }

    public IceCounter WaitCounter
    {
      get;
      set;
    }

    public float ImpactPitch
    {
      get;
      set;
    }

    public bool DieOnLand
    {
      get;
      set;
    }

    public BossComponent()
    {
      // Recall : This is for an ENEMY
      FlipOverWhenDead = false;
      CollisionType = Zenvozo.Gameplay.Collisions.CollisionType.Enemy;
      CollisionPolyOffset = new Vector2(40, -74);
      // A pentagon 140 wide with its point at the bottom centre, placed using the offset set just
      // above.
      PolygonData = "0 0;140 0;140 116;70 132;0 116";
      Activated = false;
      ActivationDistance = new Vector2(800.0f, 500.0f);
      DeactivationDistance = new Vector2(600.0f, 400.0f);
      MaxHealth = 10;
      WaitCounter = new IceCounter(10);
      ImpactPitch = 0.4f;
      DieOnLand = true;
    }

    public override void OnRegister()
    {
      base.OnRegister();
      // The end of every animation loop is routed to OnAnimEnded.
      OwnerEntity.EndOfAnimLoopReached += new EventHandler(OnAnimEndedEvent);

      // Need to redefine the "CollidesWith" as we redefined our type
      CollisionEntity.Geom.CollidesWith = Collisions.Manager.GetCollisionGroupFromType(Zenvozo.Gameplay.Collisions.CollisionType.PlayerAttack);
    }

    public override void RestoreInitialValues()
    {
      base.RestoreInitialValues();
      Activated = false;
      AttackPattern = 0;
      _previousAttackPattern = -1;
    }

    protected void BossIntroFinished()
    {
      IsAttacking = false;
      Activated = true;
      OnActivation();
      Level.Current.OnBossIntroFinished();
    }

    protected virtual void OnNewPattern()
    {

    }

    
    /// <summary>
    /// While CanBeHurt is true, a player attack hurts the boss along the angle from the boss to the
    /// attack and plays the impact sound at ImpactPitch. Returning false for any player attack
    /// keeps Farseer from applying a physical response. All other contacts go to the base handling.
    /// </summary>
    public override bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
    {
      if (geom2.CollisionCategories == Collisions.Manager.GetCollisionGroupFromType(Zenvozo.Gameplay.Collisions.CollisionType.PlayerAttack))
      {
        if (CanBeHurt)
        {
          float angle =(geom2.Position - geom1.Position).Angle();
          Hurt(angle);

          GM_Game.PlaySound(GlobalSoundEffects.GM_HairImpact, ImpactPitch);
        }
        return false;
      }
      return base.OnCollision(geom1, geom2, contactList);
    }

    public override void OnLand()
    {
      base.OnLand();
      
      // Completes a death that OnHurt put off until the boss touched the ground.
      if (!IsAlive)
      {
        OnDie();
      }
    }

    /// <summary>
    /// With DieOnLand set, a boss killed in the air does not die yet, and OnLand finishes it later.
    /// If DieOnLand is off, or the boss is already on the ground, OnDie runs at once.
    /// </summary>
    public override void OnHurt(float damageAngle)
    {
      base.OnHurt(damageAngle);

      if (!IsAlive)
      {
        // Depends on the current ground state of the boss
        if (!DieOnLand || IsOnGround)
        {
          OnDie();
        }
      }
    }
    
    public override void OnDie()
    {
      base.OnDie();
      // Tells the level about the death after the base death handling has run.
      Level.Current.OnBossDeath();
    }

    public virtual void OnActivation()
    {
 
    }

    public override void Update(float elapsedTime)
    {
      base.Update(elapsedTime);

      Vector2 playerPos = Level.Current.Zenvozo.Owner.Position;

      // Check if the player is close enough frm the boss
      if (!Activated
         && (Math.Abs(Owner.Position.X - playerPos.X) <= ActivationDistance.X))
      {
        // Only the horizontal distance is tested. With the default of 800, a player 750 units away
        // on either side starts the intro. IsAttacking blocks pattern updates until the animation
        // ends.
        IsAttacking = true;
        OwnerEntity.PlayAnimation("Intro");
      }

      // Handle the AI based on pattern
      if (Level.Current.AIEnabled && Activated && IsAlive)
      {
        UpdateAI(playerPos);
      }
    }

    public virtual void UpdateAI(Vector2 playerPos)
    {
      // Nothing happens until WaitCounter.Decrement returns true, so any ResetTo pause holds the
      // boss still.
      if (WaitCounter.Decrement())
      {
        if (AttackPattern != _previousAttackPattern)
        {
          OnNewPattern();
          _previousAttackPattern = AttackPattern;
        }

        if (!IsAttacking)
        {
          UpdatePattern();
        }
      }
    }

    public virtual void UpdatePattern()
    {

    }

    void OnAnimEndedEvent(object sender, EventArgs events)
    {
      CompositeAnimation anim = sender as CompositeAnimation;
      OnAnimEnded(anim);
    }

    /// <summary>
    /// The end of any animation clears IsAttacking, which is how attacks finish and UpdatePattern
    /// resumes. The end of "Intro" also activates the boss and sets a 120-count wait.
    /// </summary>
    public virtual void OnAnimEnded(CompositeAnimation anim)
    {
      if (anim.Name == "Intro")
      {
        BossIntroFinished();
        WaitCounter.ResetTo(120);
        ForceStateTo(ActorStates.Idle);
      }
      IsAttacking = false;
    }
  }
}
