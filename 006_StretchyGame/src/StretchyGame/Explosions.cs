/*
 * Breaks a world tile into pre-shaped physics pieces that fly apart, fade and are recycled.
 * BlockExplosion and GirderExplosion describe piece polygons in editor units. Each builds one
 * ExplosionShapes holding tile-scale polygons, centroids, masses and a bounding box, plus a
 * factory delegate for pooled ExplodingTile objects. ExplodingTiles pops a tile from the matching
 * pool, and Reset places its bodies and pushes them away from the impact point. Update then ages
 * the tile until it finishes after three seconds, and it is pushed back into the pool whose Shapes
 * instance it shares. Textures for all pieces come from one array, offset per explosion kind.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Obbenix;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using Obbenix.Geometry;

namespace StretchyGame
{
    static class BlockExplosion
    {
        public const float shrinkFactor = 0.90f;

        /// <summary>
        /// Corner points in editor units inside a 5 by 5 square (see size); indices picks them out
        /// by position to form each piece polygon.
        /// </summary>
        public static readonly Vector2[] vertices = new[]
        {
            new Vector2(0.00f, 0.00f), new Vector2(2.80f, 0.00f), new Vector2(5.00f, 0.00f), new Vector2(0.00f, 1.50f),
            new Vector2(0.90f, 0.90f), new Vector2(1.50f, 1.50f), new Vector2(2.10f, 1.30f), new Vector2(3.50f, 1.20f),
            new Vector2(1.80f, 2.10f), new Vector2(3.70f, 2.50f), new Vector2(0.00f, 3.00f), new Vector2(1.50f, 3.10f),
            new Vector2(2.30f, 3.70f), new Vector2(3.40f, 3.60f), new Vector2(3.80f, 4.10f), new Vector2(5.00f, 3.20f),
            new Vector2(1.60f, 4.40f), new Vector2(0.00f, 5.00f), new Vector2(2.00f, 5.00f), new Vector2(5.00f, 5.00f)
        };

        public static readonly Vector2 size = new Vector2(5, 5);

        /// <summary>
        /// Each row lists the vertex indices of one piece; the row count becomes the number of
        /// bodies and the number of textures this kind uses.
        /// </summary>
        public static readonly int[][] indices = new[]
        {
            new[]{0, 1, 6, 5, 4, 3},
            new[] { 1, 2, 7, 9, 6},
            new[] { 2, 15, 14, 13, 9, 7 },
            new[] { 15, 19, 18, 16, 12, 13, 14 },
            new[] { 10, 11, 12, 16, 18, 17 },
            new[] { 3, 4, 5, 8, 11, 10 },
            new[] { 5, 6, 9, 13, 12, 11, 8 },
        };

        public static readonly int textureOffset = 0;

        public static float totalMass = 8.0f;

        /// <summary>
        /// Static field initialisers run in textual order, so Shapes must stay below the fields it
        /// reads or it would be built from null arrays and default values.
        /// </summary>
        public static readonly ExplosionShapes Shapes = new ExplosionShapes(vertices, size, indices, shrinkFactor, textureOffset, totalMass);

        public static readonly PhysicsObjectPool<ExplodingTile>.CreateObjectDelegate Create = () => new ExplodingTile(Shapes);
    }

    static class GirderExplosion
    {
        public const float shrinkFactor = 0.90f;

        private const float yEnd = 0.44642857f;

        public static readonly Vector2[] vertices = new[]
        {
            new Vector2(0.00f, 0.000f), new Vector2(1.40f, 0.000f), new Vector2(3.50f, 0.000f), new Vector2(5.00f, 0.00f), 
            new Vector2(0.00f, yEnd), new Vector2(1.60f, yEnd), new Vector2(3.00f, yEnd), new Vector2(5.00f, yEnd),
        };

        public static readonly Vector2 size = new Vector2(5f, 5f);

        public static readonly int[][] indices = new[]
        {
            new[]{0, 1, 5, 4},
            new[]{1, 2, 6, 5},
            new[]{2, 3, 7, 6},
        };

        public static float totalMass = 4.0f;

        /// <summary>
        /// Girder piece textures follow the block ones in the shared texture array, so this offset
        /// equals the block piece count.
        /// </summary>
        public static readonly int textureOffset = BlockExplosion.Shapes.Count;

        public static readonly ExplosionShapes Shapes = new ExplosionShapes(vertices, size, indices, shrinkFactor, textureOffset, totalMass);

        public static readonly PhysicsObjectPool<ExplodingTile>.CreateObjectDelegate Create = () => new ExplodingTile(Shapes);
    }

    /// <summary>
    /// Precomputed per-piece data shared by every ExplodingTile of one kind; the arrays are indexed
    /// by piece number.
    /// </summary>
    class ExplosionShapes
    {
        public const float ExplodeLinearSpeed = 75.0f;
        public const float ExplodeAngularSpeed = 2.0f;

        public readonly int Count;
        public readonly int TextureOffset;
        public readonly Vertices[] Shapes;
        public readonly Vector2[] Centeroids;
        public readonly Vector2[] ExplodeVelocity;
        public readonly float[] Mass;
        /// <summary>
        /// An AABB around the pieces when they haven't yet expanded.
        /// </summary>
        public readonly AABB StartingAABB;

        public ExplosionShapes(Vector2[] vertices, Vector2 size, int[][] indices, float shrinkFactor, int textureOffset, float totalMass)
        {
            this.Count = indices.Length;
            this.TextureOffset = textureOffset;
            this.Shapes = new Vertices[this.Count];
            this.Centeroids = new Vector2[this.Count];
            this.ExplodeVelocity = new Vector2[this.Count];
            this.Mass = new float[this.Count];

            // build shapes as defined on the editor scale
            for (int i = 0; i < this.Count; i++)
            {
                var list = this.Shapes[i] = new Vertices(indices[i].Length);

                for (int j = 0; j < indices[i].Length; j++)
                {
                    var v = vertices[indices[i][j]];
                    // Maps editor units to world units, so a coordinate equal to size lands at
                    // WorldTile.tileSize, then shifts by a fixed 56 on each axis.
                    v *= new Vector2(WorldTile.tileSize) / size;
                    v -= new Vector2(56);

                    list.Add(v);
                }

                if (i == 0)
                {
                    // The bounding box starts from the first piece and grows to cover every later
                    // one, so it encloses the unshrunk pieces.
                    this.StartingAABB.SetToEnclose(list);
                }
                else
                {
                    this.StartingAABB.ExpandToEnclose(list);
                }

                var centroid = this.Centeroids[i] = list.GetCentroid();
                // The explode direction points from the local origin out through the piece's
                // centroid.
                this.ExplodeVelocity[i] = Vector2.Normalize(centroid) * ExplodeLinearSpeed;
            }

            var totalArea = this.StartingAABB.Area;
            for (int i = 0; i < this.Count; i++)
            {
                for (int j = 0; j < indices[i].Length; j++)
                {
                    var area = this.Shapes[i].GetArea();
                    // Each piece's mass is its share of the bounding-box area times totalMass; for
                    // a block piece covering a quarter of the box that is 0.25 times 8, or 2. Mass
                    // is taken before shrinking, so it uses the full piece area.
                    this.Mass[i] = (area / totalArea) * totalMass;
                }
            }

            for (int i = 0; i < this.Count; i++)
            {
                for(int j = 0; j < indices[i].Length; j++)
                {
                    // Each vertex is pulled toward its piece centroid by shrinkFactor, leaving
                    // each piece at 90% of its size and opening gaps along shared edges; centroids
                    // and the bounding box keep their unshrunk values.
                    this.Shapes[i][j] = this.Centeroids[i] + ((this.Shapes[i][j] - this.Centeroids[i]) * shrinkFactor);
                }
            }
        }
    }

    /// <summary>
    /// One exploding tile: a body and geometry per piece, created once and reused through a pool;
    /// they join the simulator only via AddToPhysicsSimulator.
    /// </summary>
    class ExplodingTile : PhysicsObject
    {
        const float maxAge = 3.0f;

        public ExplosionShapes Shapes { get; private set; }

        float age;

        Body[] bodies;
        List<Geom> geoms;
        
        public ExplodingTile(ExplosionShapes shapes)
        {
            this.Shapes = shapes;
            this.bodies = new Body[shapes.Count];
            this.geoms = new List<Geom>(shapes.Count);
            for (int i = 0; i < shapes.Count; i++)
            {
                var body = BodyFactory.Instance.CreatePolygonBody(shapes.Shapes[i], shapes.Mass[i]);
                this.bodies[i] = body;

                // The geom factory returns a collection per body, so geoms is a flat list whose
                // length need not match bodies.
                this.geoms.AddRange(GeomFactory.Instance.CreateSATPolygonGeom(body, shapes.Shapes[i], 4));
            }

            for (int i = 0; i < this.geoms.Count; i++)
            {
                // Rubble geometry takes the rubble category and mask from CollisionCategoryOf and
                // CollidableWith, so pieces collide only with the solid world.
                this.geoms[i].CollisionCategories = CollisionCategoryOf.Rubble;
                this.geoms[i].CollidesWith = CollidableWith.Rubble;
                this.geoms[i].FrictionCoefficient = 0.5f;
                this.geoms[i].RestitutionCoefficient = 0.1f;
            }
        }

        /// <summary>
        /// Must be called after popping from a pool: it clears leftover motion, puts each body at
        /// the tile position plus its piece centroid and restarts the age.
        /// </summary>
        public void Reset(Vector2 position, Vector2 impactPoint)
        {
            for (int i = 0; i < this.Shapes.Count; i++)
            {
                // set position
                this.bodies[i].ResetDynamics();
                this.bodies[i].Position = position + this.Shapes.Centeroids[i];

                // explode
                var linearVelocity = VectorHelper.SafeNormalize(this.bodies[i].Position - impactPoint) * 20000;
                // The push is a force of magnitude 20000 directed from the impact point through
                // the piece, applied at the body's own position so it adds no torque; spin comes
                // only from the random angular velocity below, scaled by ExplodeAngularSpeed.
                this.bodies[i].ApplyForceAtWorldPoint(linearVelocity, this.bodies[i].Position);

                //explode
                this.bodies[i].AngularVelocity = Game1.RNG.NextFloat(-1, 1) * ExplosionShapes.ExplodeAngularSpeed;
            }

            this.age = 0.0f;
        }

        public void AddToPhysicsSimulator(PhysicsSimulator physics)
        {
            for (int i = 0; i < this.bodies.Length; i++)
            {
                physics.Add(this.bodies[i]);
            }

            for (int i = 0; i < this.geoms.Count; i++)
            {
                physics.Add(this.geoms[i]);
            }
        }

        public void RemoveFromPhysicsSimulator(PhysicsSimulator physics)
        {
            for (int i = 0; i < this.bodies.Length; i++)
            {
                physics.Remove(this.bodies[i]);
            }

            for (int i = 0; i < this.geoms.Count; i++)
            {
                physics.Remove(this.geoms[i]);
            }
        }

        public void Update(float seconds)
        {
            this.age += seconds;
        }

        /// <summary>
        /// A tile counts as finished once its age passes maxAge, three seconds.
        /// </summary>
        public bool Finished { get { return this.age > maxAge; } }

        public void Rebase(Vector2 worldDelta)
        {
            for (int i = 0; i < this.bodies.Length; i++)
            {
                this.bodies[i].Position += worldDelta;
            }
        }

        public void DrawSprites(SpriteBatch sb, Camera camera, Texture2D[] textures)
        {
            for(int i = 0; i < this.Shapes.Count; i++)
            {
                // Colour fades linearly with age: at 1.5 seconds fraction is 0.5, giving
                // brightness 0.325 and alpha 0.25.
                var fraction = 1.0f - (this.age / maxAge);
                var brightness = fraction * 0.65f;
                var alpha = fraction * 0.50f;
                var color = new Color(brightness, brightness, brightness, alpha);

                // draw
                var position = this.bodies[i].GetWorldPosition(-this.Shapes.Centeroids[i]);
                var rotation = this.bodies[i].Rotation;

                // The body-local point at minus the centroid is where the reset position lies
                // relative to this piece, moved and turned with the body, so each piece's texture
                // is drawn as a full tile-sized sprite there.
                sb.DrawWorld(textures[i + this.Shapes.TextureOffset], camera, position, Alignment.MiddleCenter, rotation, new Vector2(WorldTile.tileSize), color);
            }
        }
    }

    /// <summary>
    /// Owns the two pools and the list of running explosions; all of them share the one simulator
    /// passed in.
    /// </summary>
    class ExplodingTiles
    {
        PhysicsSimulator physics;
        PhysicsObjectPool<ExplodingTile> blockPool = new PhysicsObjectPool<ExplodingTile>(BlockExplosion.Create, initializationCount:3);
        PhysicsObjectPool<ExplodingTile> girderPool = new PhysicsObjectPool<ExplodingTile>(GirderExplosion.Create, initializationCount:1);

        List<ExplodingTile> inProgress = new List<ExplodingTile>(3);

        public ExplodingTiles(PhysicsSimulator physics)
        {
            this.physics = physics;
        }

        public void AddExplosion(Vector2 position, Vector2 impactPoint, bool girder)
        {
            ExplodingTile tile;
            if (girder)
            {
                tile = girderPool.Pop(physics);
            }
            else
            {
                tile = blockPool.Pop(physics);
            }

            tile.Reset(position, impactPoint);
            this.inProgress.Add(tile);
        }

        private void ReturnToPool(ExplodingTile tile)
        {
            // The pool is picked by reference identity of the shared Shapes instance; a tile whose
            // Shapes is neither is not pushed anywhere.
            if (object.ReferenceEquals(tile.Shapes, BlockExplosion.Shapes))
            {
                this.blockPool.Push(tile);
            }
            else if (object.ReferenceEquals(tile.Shapes, GirderExplosion.Shapes))
            {
                this.girderPool.Push(tile);
            }
        }

        public void Update(float seconds)
        {
            // Walking backwards lets RemoveAt drop finished tiles without skipping the next entry.
            for (int i = this.inProgress.Count - 1; i >= 0; i--)
            {
                this.inProgress[i].Update(seconds);
                if (this.inProgress[i].Finished)
                {
                    this.ReturnToPool(this.inProgress[i]);
                    this.inProgress.RemoveAt(i);
                }
            }

            // Both pools have their pending changes processed here, as in Clear.
            this.blockPool.ProcessPending(this.physics);
            this.girderPool.ProcessPending(this.physics);
        }

        public void Draw(SpriteBatch sb, Camera camera, Texture2D[] textures)
        {
            // Returns before Begin so no empty batch is started; Texture sort mode groups the
            // draws by texture.
            if (this.inProgress.Count == 0)
            {
                return;
            }

            sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.None);
            for (int i = 0; i < this.inProgress.Count; i++)
            {
                this.inProgress[i].DrawSprites(sb, camera, textures);
            }
            sb.End();
        }

        /// <summary>
        /// Sends every running tile back to its pool, empties the list and then processes the
        /// pools' pending changes against the simulator.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < this.inProgress.Count; i++)
            {
                this.ReturnToPool(this.inProgress[i]);
            }

            this.inProgress.Clear();

            this.blockPool.ProcessPending(this.physics);
            this.girderPool.ProcessPending(this.physics);
        }

        /// <summary>
        /// Shifts the bodies of every running piece by worldDelta; pooled tiles are left where they
        /// are.
        /// </summary>
        public void Rebase(Vector2 worldDelta)
        {
            for (int i = 0; i < this.inProgress.Count; i++)
            {
                this.inProgress[i].Rebase(worldDelta);
            }
        }
    }
}
