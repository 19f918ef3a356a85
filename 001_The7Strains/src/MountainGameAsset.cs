/*
 * A mountain built from several sprites, each paired with the texture at the same index in
 * Textures and all shifted together by PositionOffset. DeadZone computes one circle that encloses
 * the whole group. When the manager has a physics simulator, GeneratePhysics turns each texture
 * into a static polygon body with a random rotation. Draw then takes positions and rotations from
 * those bodies; without a simulator it draws the sprites unrotated at their listed positions.
 * Positions, Textures and the per-sprite physics lists are matched by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace The7Strains
{
    public class MountainGameAsset : GameAsset
    {
        public List<Vector2> Positions = new List<Vector2>();

        public Vector2 PositionOffset { get; set; }

        public List<Texture2D> Textures = new List<Texture2D>();

        /// <summary>
        /// Centroid of each sprite's polygon, used as its draw origin so the texture turns about
        /// the same point as its body.
        /// </summary>
        private List<Vector2> textureOrigin = new List<Vector2>();

        private List<Geom> geometry = new List<Geom>();
        private List<Body> body = new List<Body>();

        public override DeadZone DeadZone
        {
            get
            {
                float dist = 0;
                float maxDist = 0;

                origin = Vector2.Zero;

                foreach (Vector2 position in Positions)
                {
                    // origin is reset before the loop, so only the current positions are summed.
                    origin += position + PositionOffset;
                }

                // The dead zone's centre is the mean of the offset positions.
                origin /= Positions.Count();

                for (int i = 0; i < Positions.Count(); i++)
                {
                    Vector2 position = Positions[i] + PositionOffset;
                    
                    Vector2.Distance(ref origin, ref position, out dist);

                    // Each sprite reaches its distance from the centre plus half its larger side;
                    // e.g. a sprite 40 away with a 60x30 texture reaches 70, and the largest reach
                    // becomes the radius.
                    if (Textures[i].Width > Textures[i].Height)
                    {
                        dist += Textures[i].Width / 2;
                    }
                    else
                    {
                        dist += Textures[i].Height / 2;
                    }

                    if (dist > maxDist)
                    {
                        maxDist = dist;
                    }
                }

                deadZone.Origin = origin;
                deadZone.Radius = maxDist;

                return deadZone;
            }
        }

        public MountainGameAsset(GameAssetManager gameAssetManager)
            : base(gameAssetManager)
        {

        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Indexes body and textureOrigin, so GeneratePhysics must have run first to fill them
            // for every position.
            if (gameAssetManager.HasPhysicsSimulator)
            {
                for (int i = 0; i < Positions.Count; i++)
                {
                    spriteBatch.Draw(Textures[i], body[i].Position, null, Color, body[i].Rotation, textureOrigin[i], 1f, SpriteEffects.None, 0.9f);
                }
            }
            else
            {
                for (int i = 0; i < Positions.Count; i++)
                {
                    spriteBatch.Draw(Textures[i], Positions[i] + PositionOffset, null, Color, 0f, new Vector2(Textures[i].Width / 2f, Textures[i].Height / 2f),
                        1f, SpriteEffects.None, 0.9f);
                }
            }

            base.Draw(spriteBatch);
        }

        public override bool GeneratePhysics()
        {
            if (gameAssetManager.HasPhysicsSimulator)
            {
                for (int i = 0; i < Positions.Count(); i++)
                {
                    Texture2D texture = Textures[i];

                    // Reads the texture's pixels so that CreatePolygon can build a polygon from
                    // them.
                    uint[] data = new uint[texture.Width * texture.Height];

                    texture.GetData(data);

                    Vertices geomVertices = Vertices.CreatePolygon(data, texture.Width, texture.Height);
                    Vector2 centroid = geomVertices.GetCentroid();

                    // A mass of 5 is passed, but the body is made static below so that it stays in
                    // place.
                    Body physicsBody = BodyFactory.Instance.CreatePolygonBody(gameAssetManager.PhysicsSimulator, geomVertices, 5);
                    physicsBody.Position = Positions[i] + PositionOffset;

                    Geom geometry = GeomFactory.Instance.CreatePolygonGeom(gameAssetManager.PhysicsSimulator, physicsBody, geomVertices, 0f);
                    physicsBody.IsStatic = true;

                    // Whole-degree angle from 0 to 359, converted to radians.
                    float randomRotation = randomNumber.Next(360);
                    randomRotation = MathHelper.ToRadians(randomRotation);

                    physicsBody.Rotation = randomRotation;

                    textureOrigin.Add(centroid);

                    // Tagging the geom with this asset lets code that holds the geom reach the
                    // mountain.
                    geometry.Tag = this;

                    this.geometry.Add(geometry);
                    this.body.Add(physicsBody);
                }

                return base.GeneratePhysics();
            }
            else
            {
                // With no simulator no bodies are created, and Draw falls back to the listed
                // positions.
                return false;
            }
        }
    }
}
