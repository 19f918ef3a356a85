/*
 * Builds a flat stage from eight static 2 by 1 SCALE blocks placed edge to edge, drawn as one
 * basketball stage model. The constructor creates every block, sets its physics settings and then
 * places it by index. Update only drains each geom's collision warning counter, which
 * CollisionEvent raises on contacts with many points. Dispose releases every body, then every
 * geom, then the model.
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
    class ScenarioTower : Scenario
    {
        private RectangleBrush floorRectBrush;
        private Body[] floorBody;
        private Geom[] floorGeom;
        private Piece floorPiece;

        /// <summary>
        /// The construction loop and the eight position assignments below must stay in step with
        /// this count.
        /// </summary>
        private int PIECES = 8;

        public ScenarioTower(GraphicsDevice graphicsDevice, PhysicsSimulator physicsSimulator, ContentManager content) :
            base(graphicsDevice, physicsSimulator, content)
        {
            floorBody = new Body[PIECES];
            floorGeom = new Geom[PIECES];
            // The debug brush matches the 2 by 1 SCALE block size, and one brush is reused for
            // every block.
            floorRectBrush = new RectangleBrush((int)(Scenario.SCALE * 2.0f), (int)(Scenario.SCALE * 1.0f), new Color(Color.White, 100), Color.Black);
            floorRectBrush.Load(graphicsDevice);
            for (int i = 0; i < PIECES; i++)
            {
                // Each block has mass 10, but it is made static below, so it stays where it is
                // placed.
                floorBody[i] = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f, 10.0f);
                floorGeom[i] = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, floorBody[i], Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f);
                floorBody[i].IsStatic = true;
                floorGeom[i].FrictionCoefficient = 1.0f;
                floorGeom[i].CollisionCategories = CollisionCategory.Cat10;
            }

            // The centres run from X = -7 to +7 SCALE in steps of 2, each equal to a block's
            // width. The blocks therefore meet edge to edge and span X = -8 to +8 SCALE, all at Y
            // = SCALE.
            int idx = 0;
            floorBody[idx++].Position = new Vector2(-7.0f * Scenario.SCALE, 1.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(-5.0f * Scenario.SCALE, 1.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(-3.0f * Scenario.SCALE, 1.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(-1.0f * Scenario.SCALE, 1.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(+1.0f * Scenario.SCALE, 1.0f * Scenario.SCALE);
            floorBody[idx++].Position = new Vector2(+3.0f * Scenario.SCALE, 1.0f * Scenario.SCALE);
			floorBody[idx++].Position = new Vector2(+5.0f * Scenario.SCALE, 1.0f * Scenario.SCALE);
			floorBody[idx++].Position = new Vector2(+7.0f * Scenario.SCALE, 1.0f * Scenario.SCALE);

            floorPiece = new Piece(content, "basketball_stage");
            // The model is offset by 1 on Z as well as on Y, unlike the other stages, which place
            // theirs at Z = 0.
            floorPiece.World = Matrix.CreateTranslation(0.0f, -0.5f + Scenario.Y_OFFSET, 1.0f);
        }

        public override Vector3 Center()
        {
            // This is the point that ScenarioManager.Center reports for this stage.
            return new Vector3(0.0f, 2.0f, 0.0f);
        }

        public override void Draw(GraphicsDevice graphics, Matrix view, Matrix projection)
        {
            floorPiece.Draw(graphics, view, projection);
        }

        public override void DrawDebug(SpriteBatch spriteBatch)
        {
            // Each block is drawn with its own body's position and rotation.
            for (int i = 0; i < PIECES; i++)
            {
                floorRectBrush.Draw(spriteBatch, floorBody[i].Position, floorBody[i].Rotation);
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

        /// <summary>
        /// Spawns are over the outer and inner blocks (X ±7 and ±1) at Y = -0.65 * SCALE, 1.65 units
        /// above the block centres (Y grows downwards), so a fighter's feet start clear of the
        /// blocks' tops at 0.5 * SCALE. Other indices give the origin.
        /// </summary>
        public override Vector2 AvatarInitialPosition(int idx)
        {
            Vector2 p = new Vector2(0.0f, 0.0f);
            switch (idx)
            {
                case 0:
                    p.X = -7.0f * Scenario.SCALE; p.Y = -0.65f * Scenario.SCALE;
                    break;
                case 1:
                    p.X = +7.0f * Scenario.SCALE; p.Y = -0.65f * Scenario.SCALE;
                    break;
                case 2:
                    p.X = -1.0f * Scenario.SCALE; p.Y = -0.65f * Scenario.SCALE;
                    break;
                case 3:
                    p.X = +1.0f * Scenario.SCALE; p.Y = -0.65f * Scenario.SCALE;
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
