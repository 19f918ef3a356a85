/*
 * Builds a seesaw stage: a single 10 by 1 SCALE plank that can move, held by a fixed revolute
 * joint so that it can only turn about one point. The constructor sets up the physics body and two
 * models, the stage and the cable. Each Update copies the plank's position and rotation into the
 * stage model and drains the collision warning counter that CollisionEvent raises. The cable model
 * keeps the place the constructor gave it. Physics coordinates become model coordinates by
 * dividing by SCALE, negating Y and adding Y_OFFSET.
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
    class ScenarioBalance : Scenario
    {
        private RectangleBrush floorRectBrush;
        private Body floorBody;
        private Geom floorGeom;
        private Piece floorPiece;
        private Piece floorPiece2;
        private FixedRevoluteJoint joint;

        public ScenarioBalance(GraphicsDevice graphicsDevice, PhysicsSimulator physicsSimulator, ContentManager content) :
            base(graphicsDevice, physicsSimulator, content)
        {
            floorBody = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, Scenario.SCALE * 10.0f, Scenario.SCALE * 1.0f, 800.0f);
            floorGeom = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, floorBody, Scenario.SCALE * 10.0f, Scenario.SCALE * 1.0f);
            // The body is not static, so the simulator moves it. The joint created below is what
            // pins it, leaving rotation about the pivot as its only freedom.
            floorBody.IsStatic = false;
            floorBody.Position = new Vector2(0.0f, Scenario.SCALE);
            floorGeom.FrictionCoefficient = 1.0f;
            floorGeom.CollisionCategories = CollisionCategory.Cat10;
            // The pivot sits at Y = SCALE / 4, which is three quarters of a SCALE above the plank
            // centre at Y = SCALE, because Y grows downwards. The plank's position is set before
            // this call, so the anchor is taken against the plank's final place.
            joint = JointFactory.Instance.CreateFixedRevoluteJoint(physicsSimulator, floorBody, new Vector2(0.0f, Scenario.SCALE / 4.0f));

            floorRectBrush = new RectangleBrush((int)(Scenario.SCALE * 8.0f), (int)(Scenario.SCALE * 1.0f), new Color(Color.White, 100), Color.Black);
            floorRectBrush.Load(graphicsDevice);

            floorPiece = new Piece(content, "girder_stage");
            // With the plank at (0, SCALE), this gives the model the translation (0, -1 +
            // Y_OFFSET, 0).
            floorPiece.World = Matrix.CreateTranslation(floorBody.Position.X / Scenario.SCALE, (-floorBody.Position.Y) / Scenario.SCALE + Scenario.Y_OFFSET, 0.0f);
            floorPiece2 = new Piece(content, "girder_cable");
            // The mapping is the same as for the stage, but the height is divided by a further
            // 1.8. The cable therefore sits at about -0.56 + Y_OFFSET, which is higher than the
            // stage.
            floorPiece2.World = Matrix.CreateTranslation(floorBody.Position.X / Scenario.SCALE, (-floorBody.Position.Y) / Scenario.SCALE / 1.8f + Scenario.Y_OFFSET, 0.0f);
        }

        public override Vector3 Center()
        {
            return Vector3.Zero;
        }

        public override void Draw(GraphicsDevice graphics, Matrix view, Matrix projection)
        {
            floorPiece.Draw(graphics, view, projection);
            floorPiece2.Draw(graphics, view, projection);
        }

        public override void DrawDebug(SpriteBatch spriteBatch)
        {
            floorRectBrush.Draw(spriteBatch, floorBody.Position, floorBody.Rotation);
        }

        public override void Update()
        {
            // Rotation is negated because Y is flipped between physics and model space. It is
            // applied before the translation, so the model turns about its own origin and then
            // moves to the plank's place.
            floorPiece.World = Matrix.CreateRotationZ(-floorBody.Rotation) * Matrix.CreateTranslation(floorBody.Position.X / Scenario.SCALE, (-floorBody.Position.Y) / Scenario.SCALE + Scenario.Y_OFFSET, 0.0f);
            // Each update lowers the warning counter by one and stops at zero. This lets
            // CollisionEvent's count decay while contacts stop.
            if (floorGeom.CollisionWarningCnt > 0)
            {
                floorGeom.CollisionWarningCnt--;
            }
        }

        public override Vector2 AvatarInitialPosition(int idx)
        {
            // Every spawn shares Y = -4 * SCALE, which is above the plank. Indices 0 to 3 pick X =
            // -1, -3, +1 or +3 SCALE, and any other index keeps X at 0.
            Vector2 p = new Vector2(0.0f, -4.0f * Scenario.SCALE);
            switch (idx)
            {
                case 0: 
                    p.X = -1.0f * Scenario.SCALE; 
                    break;
                case 1: 
                    p.X = -3.0f * Scenario.SCALE;
                    break;
                case 2: 
                    p.X = +1.0f * Scenario.SCALE;
                    break;
                case 3: 
                    p.X = +3.0f * Scenario.SCALE;
                    break;
            }

            return p;
        }

        public override void Dispose()
        {
            floorBody.Dispose();
            floorPiece.Dispose();
        }

        /// <summary>
        /// A contact report with 3 or more points raises both geoms' counters. Once both counters
        /// exceed 20, the method returns false instead of true. For example, with no Update in
        /// between, the 21st such report takes both counters to 21 and yields false.
        /// </summary>
        private bool CollisionEvent(Geom geom1, Geom geom2, ContactList list)
        {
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
