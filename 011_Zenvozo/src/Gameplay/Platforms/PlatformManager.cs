/*
 * Turns scene items carrying a PlatformComponent into static ground collision rectangles.
 * LoadPlatforms walks the active scene, collects each platform component, builds its physics
 * rectangle and makes the item transparent. The item's scale thus serves only as the collider
 * size.
 */
using System.Collections.Generic;
using IceCream;
using IceCream.Attributes;
using IceCream.Farseer;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Zenvozo.Gameplay.Collisions;

namespace Zenvozo.Gameplay.Platforms
{
    public class PlatformManager
    {
        #region Accessors

        public List<PlatformComponent> Platforms { get; set; }

        #endregion

        #region Constructor
        
        public PlatformManager()
	    {
            Platforms = new List<PlatformComponent>();
	    }

        #endregion

        #region System

        public void LoadPlatforms()
        {
            PlatformComponent component;

            foreach (SceneItem item in SceneManager.ActiveScene.SceneItems)
            {
                component = item.GetComponent<PlatformComponent>();

                if (component != null)
                {
                    Platforms.Add(component);
                    component.CreatePolygon();
                    // Opacity 0 hides the marker item while keeping it in the scene.
                    item.Opacity = 0;
                }
            }
        }

        #endregion
    }


    #region Platform Component

    [IceComponent( "PlatformComponent" )]
    public class PlatformComponent : GameEntity
    {
        public FarseerEntity FarseerEntity
        {
            get;
            set;
        }

        public PlatformComponent() 
        {
            CollisionType = CollisionType.Ground;
        }

        public override void Update( float elapsedTime )
        {
            base.Update( elapsedTime );
        }

        public override void OnRegister()
        {
            base.OnRegister();
        }

        public void CreatePolygon()
        {
            // Scale is used as width and height. A scale of 200 by 40 gives a 200 by 40 rectangle
            // with a (100, 20) offset passed to FarseerEntity.
            Vector2 vec = Owner.Scale;
            Vector2 offSet = new Vector2( vec.X / 2, vec.Y / 2 );

            FarseerEntity = new FarseerEntity( offSet );
            FarseerEntity.InitFromPolygon(Polygon.FromRectangle(new Rectangle(0, 0, (int)vec.X, (int)vec.Y)));
            FarseerEntity.SetStatic();
            FarseerEntity.Position = Owner.Position;
            FarseerGames.FarseerPhysics.CollisionCategory category = Manager.GetCollisionGroupFromType(CollisionType.Enemy);

            FarseerGames.FarseerPhysics.CollisionCategory collidesWith = Manager.GetCollisionGroupFromType(CollisionType.Player);

            // The geom sits in this component's own CollisionType category, Ground by default. It
            // collides with enemies and the player, whose single-bit categories are joined with |.
            FarseerEntity.Geom.CollisionCategories = Manager.GetCollisionGroupFromType(CollisionType);
            FarseerEntity.Geom.CollidesWith = category | collidesWith;
        }
    }

    #endregion
}
