/*
 * Builds a stage of seven static circles in the physics simulator: four small ones in a high row
 * and three large ones lower down, all drawn as a single stage model. The counters and arrays are
 * sized by PIECES, and every loop over the bodies depends on all seven slots being filled. Update
 * only drains each geom's collision warning counter, which CollisionEvent raises on contacts with
 * many points. Dispose releases every body, then every geom, then the model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace Rebound
{
    class ScenarioBallons : Scenario
    {
        private EllipseBrush floorEllipseBrush;
        private Body[] floorBody;
        private Geom[] floorGeom;
        private Piece floorPiece;

        /// <summary>
        /// The two construction loops and the seven position assignments below must stay in step
        /// with this count.
        /// </summary>
        private int PIECES = 7;

        public ScenarioBallons(GraphicsDevice graphicsDevice, PhysicsSimulator physicsSimulator, ContentManager content) :
            base(graphicsDevice, physicsSimulator, content)
        {
            floorBody = new Body[PIECES];
            floorGeom = new Geom[PIECES];
            // The brush is one SCALE across and is reused for every circle in DrawDebug.
            floorEllipseBrush = new EllipseBrush((int)(Scenario.SCALE * 1.0f), (int)(Scenario.SCALE * 1.0f), new Color(Color.White, 100), Color.Black);
            floorEllipseBrush.Load(graphicsDevice);
            // The first loop fills slots 0 to 3 (PIECES - 3 = 4) with circles of radius one SCALE,
            // mass 10 and 12 edges.
            for (int i = 0; i < PIECES - 3; i++)
            {
                floorBody[i] = BodyFactory.Instance.CreateCircleBody(physicsSimulator, Scenario.SCALE * 1.0f, 10.0f);
                floorGeom[i] = GeomFactory.Instance.CreateCircleGeom(physicsSimulator, floorBody[i], Scenario.SCALE * 1.0f, 12);
                floorBody[i].IsStatic = true;
                floorGeom[i].FrictionCoefficient = 1.0f;
                floorGeom[i].CollisionCategories = CollisionCategory.Cat10;
            }
            // This loop starts at the literal 4, so together the two loops cover every slot only
            // while PIECES is 7. It fills slots 4 to 6 with circles of radius two SCALE.
            for (int i = 4; i < PIECES; i++)
            {
                floorBody[i] = BodyFactory.Instance.CreateCircleBody(physicsSimulator, Scenario.SCALE * 2.0f, 10.0f);
                floorGeom[i] = GeomFactory.Instance.CreateCircleGeom(physicsSimulator, floorBody[i], Scenario.SCALE * 2.0f, 12);
                floorBody[i].IsStatic = true;
                floorGeom[i].FrictionCoefficient = 1.0f;
                floorGeom[i].CollisionCategories = CollisionCategory.Cat10;
            }

            // The slots are placed in index order, so each line here matches the sizes above.
            // Slots 0 to 3 are the small circles in a row at Y = -7 SCALE. Slot 4 is a large
            // circle at (0, -1 SCALE), and slots 5 and 6 are large circles at X = ±5, Y = -2
            // SCALE.
            int idx = 0;
            floorBody[idx++].Position = new Vector2(+4.5f * Scenario.SCALE, -7.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(-4.5f * Scenario.SCALE, -7.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(+1.5f * Scenario.SCALE, -7.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(-1.5f * Scenario.SCALE, -7.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(+0.0f * Scenario.SCALE, -1.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(+5.0f * Scenario.SCALE, -2.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(-5.0f * Scenario.SCALE, -2.0f * Scenario.SCALE);

            floorPiece = new Piece(content, "balls_stage");
            floorPiece.World = Matrix.CreateTranslation(0.0f, -1.0f + Scenario.Y_OFFSET, 0.0f);
        }

        public override Vector3 Center()
        {
            // This is the point that ScenarioManager.Center reports for this stage.
            return new Vector3(0.0f, 4.0f, 0.0f);
        }

        public override void Draw(GraphicsDevice graphics, Matrix view, Matrix projection)
        {
            floorPiece.Draw(graphics, view, projection);
        }

        public override void DrawDebug(SpriteBatch spriteBatch)
        {
            // Each circle is drawn with its own body's position and rotation.
            for (int i = 0; i < PIECES; i++)
            {
                floorEllipseBrush.Draw(spriteBatch, floorBody[i].Position, floorBody[i].Rotation);
            }
        }

        public override void Update()
        {
            // Each geom's counter drops by one per update and stops at zero.
            for (int i = 0; i < PIECES; i++)
            {
                if (floorGeom[i].CollisionWarningCnt > 0)
                {
                    floorGeom[i].CollisionWarningCnt--;
                }
            }
        }

        public override Vector2 AvatarInitialPosition(int idx)
        {
            // Y is -8.5 SCALE for indices 0 to 3, which puts the spawns 1.5 SCALE above the small
            // circles at X = ±4.5 and ±1.5, half a SCALE above their tops. Any other index gives
            // (0, -8 SCALE).
            Vector2 p = new Vector2(0.0f, -8.0f * Scenario.SCALE);
            switch (idx)
            {
                case 0:
                    p.X = -4.5f * Scenario.SCALE; p.Y = -8.5f * Scenario.SCALE;
                    break;
                case 1:
                    p.X = +4.5f * Scenario.SCALE; p.Y = -8.5f * Scenario.SCALE;
                    break;
                case 2:
                    p.X = -1.5f * Scenario.SCALE; p.Y = -8.5f * Scenario.SCALE;
                    break;
                case 3:
                    p.X = +1.5f * Scenario.SCALE; p.Y = -8.5f * Scenario.SCALE;
                    break;
            }

            return p;
        }

        public override void Dispose()
        {
            // All bodies are released before any geom.
            for (int i = 0; i < PIECES; i++)
            {
                floorBody[i].Dispose();
            }
            for (int i = 0; i < PIECES; i++)
            {
                floorGeom[i].Dispose();
            }
            floorPiece.Dispose();
        }

        private bool CollisionEvent(Geom geom1, Geom geom2, ContactList list)
        {
            // A contact with 3 or more points raises both counters. The method returns false only
            // when both counters are above 20, which needs more than 20 such reports not yet
            // drained by Update.
            if (list.Count >= 3)
            {
                geom1.CollisionWarningCnt++;
                geom2.CollisionWarningCnt++;
                if (geom1.CollisionWarningCnt > 20 && geom2.CollisionWarningCnt > 20)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
