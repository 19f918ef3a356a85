/*
 * Keeps a fixed pool of projectile entities copied from one scene template, so firing reuses
 * existing items instead of creating new ones. The constructor creates, registers and disables
 * every copy up front. FireNewProjectile takes a projectile from GetNewComponent, tags it with its
 * owner and fires it. ReInitialize disables every active projectile, freeing the whole pool.
 */
using IceCream;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Zenvozo.Gameplay.Actors.Enemies
{
    public class ProjectilesManager
    {
        List<ProjectileComponent> _projectiles;

        public ProjectilesManager(int bufferSize , string template)
        {
            _projectiles = new List<ProjectileComponent>(bufferSize);

            for (int i = 0; i < bufferSize; i++)
            {
                CompositeEntity item = Level.Current.Scene.CreateCopy<CompositeEntity>(template);
                ProjectileComponent projectile = item.GetComponent<ProjectileComponent>();
                Level.Current.Scene.RegisterSceneItem(item);
                projectile.Disable();

                _projectiles.Add(projectile);
            }
        }

        public void FireNewProjectile( ActorComponent owner , Vector2 position , float initAngle )
        {
            ProjectileComponent projectile = GetNewComponent();
            projectile.Tag = owner;
            projectile.Fire( position , initAngle );
        }

        public void ReInitialize()
        {
            for ( int i = 0; i < _projectiles.Count; i++ )
			{
			    if ( _projectiles[i].Activated )
			    {
			        _projectiles[i].Disable();
			    }
			}
        }

        private ProjectileComponent GetNewComponent()
        {
            ProjectileComponent projectile = null;

            for (int i = 0; i < _projectiles.Count; i++)
            {
                // Takes the first inactive projectile, or the last slot when every one is active.
                // For example, with a pool of 3 all in flight, index 2 is recycled. At least one
                // projectile must be buffered, or nothing is found.
                if (!_projectiles[i].Activated || i == _projectiles.Count-1)
                {
                    projectile = _projectiles[i];
                    break;
                }
            }

            // A recycled projectile that is still in flight is disabled before it is fired again.
            if (projectile.Activated)
            {
                projectile.Disable();
            }

            return projectile;
        }
    }
}
