/*
 * Generates and owns the board's scenery: mountains, trees, rocks and grass. Each item is placed
 * at random by a factory that tries up to ten spots, checking each against the GameBoard's dead
 * zones. GenerateTerrain runs the factories in that order, so mountains get first choice of free
 * space and grass gets last. Textures load through the base constructor's LoadContent call, and
 * physics bodies are made only if a PhysicsSimulator was assigned before generation. ResetRocks
 * replaces the rocks alone: it hides the old ones and passes their physical objects to
 * RockPhysicalObject. Update advances only trees and rocks, and Draw submits mountains, trees,
 * rocks and then grass.
 */
using System;
using System.Security;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    public class TerrainManager : GameAssetManager
    {
        public int NumberOfMountains { get; set; }
        public int NumberOfTrees{ get; set; }
        public int NumberOfRocks { get; set; }

        private List<Texture2D> mountainTextures = new List<Texture2D>();
        private List<MountainGameAsset> mountains = new List<MountainGameAsset>();
        private MountainPattern mountainPattern = new MountainPattern();
        private List<TreeGameAsset> trees = new List<TreeGameAsset>();
        private Texture2D treeTexture;
        private List<Texture2D> rockTextures = new List<Texture2D>();
        public List<RockGameAsset> Rocks = new List<RockGameAsset>();
        /// <summary>
        /// Receives the physical objects of rocks that ResetRocks removes from play.
        /// </summary>
        public Pool<PhysicalObject> RockPhysicalObject = new Pool<PhysicalObject>();
        private List<Texture2D> grassTextures = new List<Texture2D>();
        private List<GrassGameAsset> grassPatches = new List<GrassGameAsset>();

        public TerrainManager(Game game, GameBoard gameBoard, GameOptions gameOptions) : base(game, gameBoard, gameOptions){ }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void LoadContent()
        {
            // Has to run first, because it creates the Content manager used by every load below.
            base.LoadContent();

            #region Load mountain textures
            mountainTextures.Add(Content.Load<Texture2D>("Images/Terrain/Mountains/Mountain1"));
            mountainTextures.Add(Content.Load<Texture2D>("Images/Terrain/Mountains/Mountain2"));
            mountainTextures.Add(Content.Load<Texture2D>("Images/Terrain/Mountains/Mountain3"));
            mountainTextures.Add(Content.Load<Texture2D>("Images/Terrain/Mountains/Mountain4"));
            mountainTextures.Add(Content.Load<Texture2D>("Images/Terrain/Mountains/Mountain5"));
            mountainTextures.Add(Content.Load<Texture2D>("Images/Terrain/Mountains/Mountain6"));
            mountainTextures.Add(Content.Load<Texture2D>("Images/Terrain/Mountains/Mountain7"));
            mountainTextures.Add(Content.Load<Texture2D>("Images/Terrain/Mountains/Mountain8"));
            mountainTextures.Add(Content.Load<Texture2D>("Images/Terrain/Mountains/Mountain9"));
            mountainTextures.Add(Content.Load<Texture2D>("Images/Terrain/Mountains/Mountain10"));
            #endregion
            #region Load tree texture
            treeTexture = Content.Load<Texture2D>("Images/Terrain/Trees/Tree1");
            #endregion
            #region Load rock textures
            rockTextures.Add(Content.Load<Texture2D>("Images/Terrain/Rocks/Rock1"));
            rockTextures.Add(Content.Load<Texture2D>("Images/Terrain/Rocks/Rock2"));
            rockTextures.Add(Content.Load<Texture2D>("Images/Terrain/Rocks/Rock3"));
            rockTextures.Add(Content.Load<Texture2D>("Images/Terrain/Rocks/Rock4"));
            rockTextures.Add(Content.Load<Texture2D>("Images/Terrain/Rocks/Rock5"));
            rockTextures.Add(Content.Load<Texture2D>("Images/Terrain/Rocks/Rock6"));
            rockTextures.Add(Content.Load<Texture2D>("Images/Terrain/Rocks/Rock7"));
            rockTextures.Add(Content.Load<Texture2D>("Images/Terrain/Rocks/Rock8"));
            #endregion
            #region Load grass textures
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass1"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass2"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass3"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass4"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass5"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass6"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass7"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass8"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass9"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass10"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass11"));
            grassTextures.Add(Content.Load<Texture2D>("Images/Terrain/Grass/Grass12"));
            #endregion
        }

        public override void Update(GameTime gameTime)
        {
            // Mountains and grass have no per-frame update here; they are only drawn.
            foreach (TreeGameAsset tree in trees)
                tree.Update(gameTime);
            foreach (RockGameAsset rock in Rocks)
                rock.Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            foreach (MountainGameAsset mountain in mountains)
                mountain.Draw(spriteBatch);
            foreach (TreeGameAsset tree in trees)
                tree.Draw(spriteBatch);
            foreach (RockGameAsset rock in Rocks)
                rock.Draw(spriteBatch);
            foreach (GrassGameAsset grass in grassPatches)
                grass.Draw(spriteBatch);
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Applies one tint to every terrain item, for example to darken or light the whole scene
        /// at once.
        /// </summary>
        public void UpdateColor(Color color)
        {
            foreach (MountainGameAsset mountain in mountains)
                mountain.Color = color;
            foreach (TreeGameAsset tree in trees)
                tree.Color = color;
            foreach (RockGameAsset rock in Rocks)
                rock.Color = color;
            foreach (GrassGameAsset grass in grassPatches)
                grass.Color = color;
        }

        public void GenerateTerrain()
        {
            for (int i = 0; i < NumberOfMountains; i++)
            {
                MountainGameAsset generatedMountain;
                // A factory returns false when none of its ten tries finds a free spot. That item
                // is simply dropped, so the final count can be lower than NumberOfMountains, and
                // likewise for the other kinds.
                if (MountainFactory(out generatedMountain))
                    mountains.Add(generatedMountain);
            }

            for (int i = 0; i < NumberOfTrees; i++)
            {
                TreeGameAsset generatedTree;
                if (TreeFactory(out generatedTree))
                    trees.Add(generatedTree);
            }

            for (int i = 0; i < NumberOfRocks; i++)
            {
                RockGameAsset generatedRock;
                if (RockFactory(out generatedRock))
                    Rocks.Add(generatedRock);
            }

            // Grass gets twice GameOptions.GameBoardNumberOfTiles attempts. For example, 50 tiles
            // gives up to 100 patches, fewer if placement fails.
            for (int i = GameOptions.GameBoardNumberOfTiles * 2; i > 0; i--)
            {
                GrassGameAsset generatedGrass;
                if (GrassFactory(out generatedGrass))
                    grassPatches.Add(generatedGrass);
            }
        }

        public void ClearTerrain()
        {
        }

        private bool MountainFactory(out MountainGameAsset mountain)
        {
            // A mountain is a group of sprites laid out by mountainPattern, each given a random
            // texture from the ten loaded. The whole group is then moved by a single offset.
            mountain = new MountainGameAsset(this);
            foreach (Vector2 position in mountainPattern.Pattern)
            {
                mountain.Positions.Add(position);
                int randomTextureNumber = randomNumber.Next(mountainTextures.Count);
                mountain.Textures.Add(mountainTextures[randomTextureNumber]);
            }

            Vector2 tryPositionValue;
            // The dead zone's origin is relative to the pattern. The test therefore adds the
            // candidate offset, and on success the zone is shifted by that same offset before
            // being registered.
            DeadZone dz = mountain.DeadZone;
            for (int i = 0; i < 10; i++)
            {
                // Mountain offsets range over 0 to Width-1 and 0 to Height-1, without the 60-pixel
                // margin the other factories use.
                tryPositionValue = new Vector2(randomNumber.Next(GameBoard.Width), randomNumber.Next(GameBoard.Height));
                if (GameBoard.CheckForValidPosition(dz.Origin + tryPositionValue, dz.Radius))
                {
                    mountain.PositionOffset = tryPositionValue;
                    dz.Origin += tryPositionValue;
                    GameBoard.AddDeadZone(dz);
                    if (HasPhysicsSimulator)
                        mountain.GeneratePhysics();
                    return true;
                }
            }
            return false;
        }
        private bool TreeFactory(out TreeGameAsset tree)
        {
            // Trees use absolute positions, so the dead zone's origin is replaced by the chosen
            // point rather than offset as for mountains.
            tree = new TreeGameAsset(this);
            tree.Texture = treeTexture;

            Vector2 tryPositionValue;
            DeadZone dz = tree.DeadZone;
            for (int i = 0; i < 10; i++)
            {
                // Random.Next(60, Width - 60) yields 60 to Width-61, keeping items off a 60-pixel
                // border; a width of 800 gives x from 60 to 739. The board must be at least 120
                // wide and tall, otherwise Next throws.
                tryPositionValue = new Vector2(randomNumber.Next(60, GameBoard.Width - 60), randomNumber.Next(60, GameBoard.Height - 60));
                if (GameBoard.CheckForValidPosition(tryPositionValue, dz.Radius))
                {
                    tree.Position = tryPositionValue;
                    dz.Origin = tryPositionValue;
                    GameBoard.AddDeadZone(dz);
                    if (HasPhysicsSimulator)
                        tree.GeneratePhysics();
                    return true;
                }
            }
            return false;
        }
        private bool RockFactory(out RockGameAsset rock)
        {
            rock = new RockGameAsset(this);
            rock.Texture = rockTextures[randomNumber.Next(rockTextures.Count)];
            // The radius is half the larger texture side, using integer division. For example, a
            // 41x30 texture gives 41/2 = 20.
            if (rock.Texture.Width / 2 >= rock.Texture.Height / 2)
                rock.Radius = rock.Texture.Width / 2;
            else
                rock.Radius = rock.Texture.Height / 2;

            Vector2 tryPositionValue;
            DeadZone dz = rock.DeadZone;
            for (int i = 0; i < 10; i++)
            {
                tryPositionValue = new Vector2(randomNumber.Next(60, GameBoard.Width - 60), randomNumber.Next(60, GameBoard.Height - 60));
                // Unlike the tree, mountain and grass factories, this one checks the spot but
                // never adds the rock's dead zone to the board. Later rocks and grass can
                // therefore land on an earlier rock's spot.
                if (GameBoard.CheckForValidPosition(tryPositionValue, dz.Radius))
                {
                    rock.Position = tryPositionValue;
                    if(HasPhysicsSimulator)
                        rock.GeneratePhysics();
                    return true;
                }
            }
            return false;
        }
        public PhysicalObject CacheRockGeometry()
        {
            PhysicalObject physicalObject = new PhysicalObject();
            // Every cached rock body is a circle of radius 4.5 with mass 1 and a six-edge
            // collision geometry, whatever the rock's texture size.
            physicalObject.Body = BodyFactory.Instance.CreateCircleBody(PhysicsSimulator, 4.5f, 1f);
            physicalObject.Geometry = GeomFactory.Instance.CreateCircleGeom(
                PhysicsSimulator, physicalObject.Body, 4.5f, 6);
            physicalObject.IsInitialized = true;
            return physicalObject;
        }
        public void ResetRocks()
        {
            // Old rocks are hidden and their collision handler is detached, so they stop reacting.
            // Their physical objects go into the pool before the list is cleared. Because rocks
            // never registered dead zones, the new rocks are placed against the same board state
            // as before.
            foreach (RockGameAsset rock in Rocks)
            {
                rock.IsHidden = true;
                rock.PhysicalObject.Geometry.OnCollision -= rock.OnCollision;
                RockPhysicalObject.Insert(rock.PhysicalObject);
            }
            Rocks.Clear();

            for (int i = 0; i < NumberOfRocks; i++)
            {
                RockGameAsset generatedRock;
                if (RockFactory(out generatedRock))
                    Rocks.Add(generatedRock);
            }
        }

        /// <summary>
        /// Grass reserves board space through its dead zone but never creates physics, so the
        /// patches are purely visual.
        /// </summary>
        private bool GrassFactory(out GrassGameAsset grass)
        {
            grass = new GrassGameAsset(this);
            grass.Texture = grassTextures[randomNumber.Next(grassTextures.Count)];

            Vector2 tryPositionValue;
            DeadZone dz = grass.DeadZone;
            for (int i = 0; i < 10; i++)
            {
                tryPositionValue = new Vector2(randomNumber.Next(60, GameBoard.Width - 60), randomNumber.Next(60, GameBoard.Height - 60));
                if (GameBoard.CheckForValidPosition(tryPositionValue, dz.Radius))
                {
                    grass.Position = tryPositionValue;
                    dz.Origin = tryPositionValue;
                    GameBoard.AddDeadZone(dz);
                    return true;
                }
            }
            return false;
        }
    }
}
