/*
 * Reusable projectile. OnRegister builds its Farseer body from PolygonData and PolyOffset,
 * colliding only with the player and ground groups, and then leaves it disabled and hidden. Fire
 * places the body, resets it through Enable and applies InitImpulse along the given angle. While
 * the projectile is active, Update copies the body position to the entity and counts down Life.
 * Running out of Life, or any collision, calls Disable, and the same object can then be fired
 * again.
 */
using System;

using Microsoft.Xna.Framework;

using IceCream;
using IceCream.Attributes;
using IceCream.ComponentSystem;
using IceCream.Components;
using IceCream.Drawing;
using IceCream.Farseer;
using IceCream.SceneItems;

using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

using Zenvozo.Gameplay.Collisions;

namespace Zenvozo.Gameplay.Actors.Enemies
{
  [IceComponent("ProjectileComponent")]
  public class ProjectileComponent : GameEntity
  {
    /// <summary>
    /// Animation names: Enable plays INIT, and OnAnimationEnd switches to IDLE once the INIT loop
    /// ends.
    /// </summary>
    public const string INIT = "Init";
    public const string IDLE = "Idle";

    /// <summary>
    /// Lifetime counter that starts at 600 and is reset on every Enable.
    /// </summary>
    protected IceCounter Life
    {
      get; set;
    }

    public FarseerEntity CollisionEntity
    {
      get;
      set;
    }

    [IceComponentProperty("PolygonData")]
    public string PolygonData
    {
      get;
      set;
    }

    [IceComponentProperty("PolyOffset")]
    public Vector2 PolyOffset
    {
      get;
      set;
    }

    public bool Activated
    {
      get;
      set;
    }

    [IceComponentProperty("IgnoreGravity", "true")]
    public bool IgnoreGravity
    {
      get;
      set;
    }

    [IceComponentProperty("InitImpulse")]
    public float InitImpulse
    {
      get;
      set;
    }

    public CompositeEntity OwnerEntity
    {
      get;
      set;
    }

    public object Tag
    {
      get;
      set;
    }

    /// <summary>
    /// Copies the editor properties and Tag to a cloned component; the target must be a
    /// ProjectileComponent.
    /// </summary>
    public override void CopyValuesTo(object target)
    {
      base.CopyValuesTo(target);
      ProjectileComponent targetComponent = target as ProjectileComponent;
      targetComponent.PolygonData = this.PolygonData;
      targetComponent.PolyOffset = this.PolyOffset;
      targetComponent.IgnoreGravity = this.IgnoreGravity;
      targetComponent.InitImpulse = this.InitImpulse;
      targetComponent.Tag = this.Tag;
    }

    public ProjectileComponent()
    {
      this.CollisionType = CollisionType.EnemyAttack;
      Life = new IceCounter(600);
    }

    public override void OnRegister()
    {
      base.OnRegister();

      OwnerEntity = Owner as CompositeEntity;

      OwnerEntity.EndOfAnimLoopReached += new EventHandler(OnAnimationEnd);

      // setting up our FarseerEntity
      CollisionEntity = new FarseerEntity();
      CollisionEntity.InitFromPolygon(Polygon.FromString(PolygonData, PolyOffset));
      CollisionEntity.Body.IgnoreGravity = IgnoreGravity;
      CollisionEntity.Geom.Tag = this;
      // The category comes from CollisionType, which the constructor sets to EnemyAttack.
      CollisionEntity.Geom.CollisionCategories = Manager.GetCollisionGroupFromType(this.CollisionType);
      CollisionEntity.Geom.CollidesWith = Manager.GetCollisionGroupFromType(CollisionType.Player) |
                                          Manager.GetCollisionGroupFromType(CollisionType.Ground);
      CollisionEntity.Geom.OnCollision += new CollisionEventHandler(OnCollision);

      // A projectile stays inactive until Fire is called.
      Disable();
    }

    public void Fire(Vector2 position, float initAngle)
    {
      CollisionEntity.Body.Position = position;
      // The entity takes the body position at once, before the first Update.
      Owner.Position = CollisionEntity.Position;

      // Enable runs before the impulse because it zeroes velocity and clears forces; in the other
      // order it would erase the push. An angle of 0 gives a force of (InitImpulse, 0).
      Enable();
      Vector2 force = Vector2.Zero;
      force.X = InitImpulse * IceMath.CosFromRadians(initAngle);
      force.Y = InitImpulse * IceMath.SinFromRadians(initAngle);

      CollisionEntity.Body.ApplyImpulse(force);
    }
    /// <summary>
    /// Fully resets a reused projectile: motion, rotation, lifetime, visibility, and the first
    /// animation replayed from its start.
    /// </summary>
    public void Enable()
    {
      Activated = true;
      Life.Reset();
      Owner.Visible = true;

      CollisionEntity.Body.ClearImpulse();
      CollisionEntity.Body.ClearTorque();
      CollisionEntity.Body.ClearForce();

      CollisionEntity.Body.LinearVelocity = Vector2.Zero;
      CollisionEntity.Body.AngularVelocity = 0.0f;
      CollisionEntity.Body.Rotation = 0.0f;
      CollisionEntity.Body.Enabled = true;

      OwnerEntity.Animations[0].Stop();
      OwnerEntity.Animations[0].Reset();
      OwnerEntity.PlayAnimation(ProjectileComponent.INIT);
    }

    public void Disable()
    {
      // Skips the body when Disable is called before OnRegister has created it.
      if (null != CollisionEntity)
      {
        CollisionEntity.Body.Enabled = false;
      }
      Owner.Visible = false;
      Activated = false;
    }

    public override void Update(float elapsedTime)
    {
      if (Activated)
      {
        Owner.Position = CollisionEntity.Position;
        // When Decrement returns true, the projectile is retired.
        if(Life.Decrement())
        {
          Disable();
        }
      }
      base.Update(elapsedTime);
    }


    /// <summary>
    /// Any contact disables the projectile. Returning false keeps Farseer from applying a collision
    /// response.
    /// </summary>
    public override bool OnCollision(FarseerGames.FarseerPhysics.Collisions.Geom geom1, FarseerGames.FarseerPhysics.Collisions.Geom geom2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
    {
      Disable();
      return false;
    }

    public void OnAnimationEnd(object sender, EventArgs events)
    {
      CompositeAnimation anim = sender as CompositeAnimation;
      if (anim.Name == ProjectileComponent.INIT)
      {
        OwnerEntity.PlayAnimation(ProjectileComponent.IDLE);
      }
    }
  }
}
