/*
 * Marks a spawn point for one enemy type. It registers itself with the current level, stays
 * hidden, and on Spawn copies the named enemy template into the scene at its own position.
 * RestoreSpawn and RemoveSpawn then act on that copy.
 */
using IceCream;
using IceCream.Attributes;
using IceCream.Components;
using IceCream.SceneItems;
using IceCream.Farseer;
using IceCream.Farseer.Collision.Shapes;
using Microsoft.Xna.Framework;

namespace Zenvozo.Gameplay.Actors
{
    [IceComponent("ActorComponent")]
    public class SpawnerComponent : IceComponent
    {
        [IceComponentProperty("Enemy")]
        public EnemyType Enemy { get; set; }

        public CompositeEntity SpawnedEntity { get; set; }

        public override void OnRegister()
        {
            Level.Current.SpawnerComponents.Add(this);
            // The spawner is only a marker, so its owner is hidden.
            Owner.Visible = false;
        }

        public override void CopyValuesTo(object target)
        {
            // The enemy type is copied before the base values, so a cloned spawner spawns the same
            // enemy.
            var comp = target as SpawnerComponent;
            comp.Enemy = Enemy;
            base.CopyValuesTo(target);
        }

        /// <summary>
        /// No per-frame work; spawning happens only when Spawn is called.
        /// </summary>
        public override void Update(float elapsedTime)
        {
        }


        /// <summary>
        /// Maps the enemy type to the template name passed to CreateCopy; any other value gives
        /// null, and Spawn then creates nothing.
        /// </summary>
        public string GetEnemyNameFromType()
        {
            switch(Enemy)
            {
                case EnemyType.Goat: return "Mountain Goat";
                case EnemyType.Eagle: return "Eagle";
                case EnemyType.SnowBall: return "SnowBall";
                case EnemyType.Yeti: return "Yeti";
                case EnemyType.Bear: return "Bear";
                case EnemyType.Coconut: return "FallingCoconut";
                case EnemyType.Parrot: return "Parrot";
                case EnemyType.Hawk: return "Hawk";
                case EnemyType.SeaShell: return "SeaShell";
                default: return null; 
            }
        }

        /// <summary>
        /// If no template is found, SpawnedEntity stays null and nothing is registered.
        /// </summary>
        public void Spawn()
        {
            this.SpawnedEntity = this.Owner.SceneParent.CreateCopy<CompositeEntity>(GetEnemyNameFromType());
            if(SpawnedEntity != null)
            {
                SpawnedEntity.Position = Owner.Position;
                this.Owner.SceneParent.RegisterSceneItem(SpawnedEntity);
            }
        }

        /// <summary>
        /// RestoreSpawn and RemoveSpawn expect an earlier Spawn to have produced an entity.
        /// RestoreSpawn resets that entity's ActorComponent instead of making a new copy.
        /// </summary>
        public void RestoreSpawn()
        {
            var comp = SpawnedEntity.GetComponent<ActorComponent>();
            comp.RestoreInitialValues();
        }

        public void RemoveSpawn()
        {
            // Only flags the entity; the scene does the actual removal.
            SpawnedEntity.MarkForDelete = true;
        }
    }
}
