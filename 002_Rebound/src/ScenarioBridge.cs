/*
 * Builds a fixed, stepped floor out of five static Farseer rectangles in collision category Cat10.
 * The blocks are shown only as debug outlines; the visible level is a single model placed from the
 * first block's position. Update decays the collision warning counters that Items.CollisionEvent
 * raises on these geoms, and Dispose releases every block and the model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace Rebound
{
	class ScenarioBridge : Scenario
    {
		/// <summary>
		/// One brush, body and geom per block, and the numbers line up: block 2 is floorRectBrush2,
		/// floorBody2 and floorGeom2.
		/// </summary>
		RectangleBrush floorRectBrush1;
        RectangleBrush floorRectBrush2;
        RectangleBrush floorRectBrush3;
        RectangleBrush floorRectBrush4;
        RectangleBrush floorRectBrush5;
        Body floorBody1;
        Body floorBody2;
        Body floorBody3;
        Body floorBody4;
        Body floorBody5;
        Geom floorGeom1;
        Geom floorGeom2;
        Geom floorGeom3;
        Geom floorGeom4;
        Geom floorGeom5;

		/// <summary>
		/// A single model covers all five blocks.
		/// </summary>
		Piece floorPiece;
		
		public ScenarioBridge(GraphicsDevice graphicsDevice, PhysicsSimulator physicsSimulator, ContentManager content) :
		  base(graphicsDevice, physicsSimulator, content)
		{
			// Centre block, 3 units by 1 and centred at (0, SCALE): it spans X -257.25 to 257.25
			// and its top edge is at Y 85.75. It is given a mass, but IsStatic keeps it fixed.
			floorBody1 = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, Scenario.SCALE * 3.0f, Scenario.SCALE * 1.0f, 10.0f);
            floorGeom1 = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, floorBody1, Scenario.SCALE * 3.0f, Scenario.SCALE * 1.0f);
            floorBody1.IsStatic = true;
            floorBody1.Position = new Vector2(0.0f, Scenario.SCALE * 1.0f);
            floorGeom1.FrictionCoefficient = 1.0f;
            floorGeom1.CollisionCategories = CollisionCategory.Cat10;
            // The brush size is cast to whole pixels, so 3 * 171.5 = 514.5 becomes 514 and 171.5
            // becomes 171.
            floorRectBrush1 = new RectangleBrush((int)(Scenario.SCALE * 3.0f), (int)(Scenario.SCALE * 1.0f), new Color(Color.White, 100), Color.Black);
            floorRectBrush1.Load(graphicsDevice);
			
			floorBody2 = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f, 10.0f);
            floorGeom2 = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, floorBody2, Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f);
            floorBody2.IsStatic = true;
            // A side block is 2 units wide with its centre 2.5 units out, so it starts where the
            // centre block ends (X -257.25) and runs to -600.25; it sits half a unit lower, since
            // Y grows downward.
            floorBody2.Position = new Vector2(-Scenario.SCALE * 2.5f, Scenario.SCALE * 1.0f + Scenario.SCALE * 0.5f);
            floorGeom2.FrictionCoefficient = 1.0f;
            floorGeom2.CollisionCategories = CollisionCategory.Cat10;
            floorRectBrush2 = new RectangleBrush((int)(Scenario.SCALE * 2.0f), (int)(Scenario.SCALE * 1.0f), new Color(Color.White, 100), Color.Black);
            floorRectBrush2.Load(graphicsDevice);
			
			floorBody3 = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f, 10.0f);
            floorGeom3 = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, floorBody3, Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f);
            floorBody3.IsStatic = true;
            // The outer block's centre is 4.5 units out, so it spans -943.25 to -600.25, another
            // half unit lower; the floor is 11 units wide with two steps down on each side.
            floorBody3.Position = new Vector2(-Scenario.SCALE * 4.5f, Scenario.SCALE * 1.0f + Scenario.SCALE);
            floorGeom3.FrictionCoefficient = 1.0f;
            floorGeom3.CollisionCategories = CollisionCategory.Cat10;
            floorRectBrush3 = new RectangleBrush((int)(Scenario.SCALE * 2.0f), (int)(Scenario.SCALE * 1.0f), new Color(Color.White, 100), Color.Black);
            floorRectBrush3.Load(graphicsDevice);
			
			floorBody4 = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f, 10.0f);
            floorGeom4 = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, floorBody4, Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f);
            floorBody4.IsStatic = true;
            // Mirror of block 2 on the right.
            floorBody4.Position = new Vector2(Scenario.SCALE * 2.5f, Scenario.SCALE * 1.0f + Scenario.SCALE * 0.5f);
            floorGeom4.FrictionCoefficient = 1.0f;
            floorGeom4.CollisionCategories = CollisionCategory.Cat10;
            floorRectBrush4 = new RectangleBrush((int)(Scenario.SCALE * 2.0f), (int)(Scenario.SCALE * 1.0f), new Color(Color.White, 100), Color.Black);
            floorRectBrush4.Load(graphicsDevice);
			
			floorBody5 = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f, 10.0f);
            floorGeom5 = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, floorBody5, Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f);
            floorBody5.IsStatic = true;
            // Mirror of block 3 on the right.
            floorBody5.Position = new Vector2(Scenario.SCALE * 4.5f, Scenario.SCALE * 1.0f + Scenario.SCALE);
            floorGeom5.FrictionCoefficient = 1.0f;
            floorGeom5.CollisionCategories = CollisionCategory.Cat10;
            floorRectBrush5 = new RectangleBrush((int)(Scenario.SCALE * 2.0f), (int)(Scenario.SCALE * 1.0f), new Color(Color.White, 100), Color.Black);
            floorRectBrush5.Load(graphicsDevice);
			
			floorPiece = new Piece(content, "dirt_stage");
			// Same conversion as Items.Draw: divide by SCALE, negate Y, add Y_OFFSET; block 1 at
			// (0, 171.5) puts the model at (0, -0.5, 0).
			floorPiece.World = Matrix.CreateTranslation(floorBody1.Position.X / Scenario.SCALE, -floorBody1.Position.Y / Scenario.SCALE + Scenario.Y_OFFSET, 0.0f);
		}

		public override Vector3 Center()
        {
            return new Vector3(0.0f, 0.0f, 0.0f);
        }
		/// <summary>
        /// Draw piece of level
        /// </summary>
        /// <param name="graphics">The graphics device to draw to</param>
        public override void Draw(GraphicsDevice graphics, Matrix view, Matrix projection)
        {
			floorPiece.Draw(graphics, view, projection);
        }

        /// <summary>
        /// Draw debug
        /// </summary>
        /// <param name="spriteBatch">The sprite batchs to draw to</param>
        public override void DrawDebug(SpriteBatch spriteBatch)
        {
            // Brushes take raw physics positions, not divided by SCALE, so the outlines are drawn
            // in physics units.
            floorRectBrush1.Draw(spriteBatch, floorBody1.Position, floorBody1.Rotation);
            floorRectBrush2.Draw(spriteBatch, floorBody2.Position, floorBody2.Rotation);
            floorRectBrush3.Draw(spriteBatch, floorBody3.Position, floorBody3.Rotation);
            floorRectBrush4.Draw(spriteBatch, floorBody4.Position, floorBody4.Rotation);
            floorRectBrush5.Draw(spriteBatch, floorBody5.Position, floorBody5.Rotation);
        }

        /// <summary>
        /// Update
        /// </summary>
        public override void Update()
        {
            // Only decrements and stops at zero; Items.CollisionEvent adds one to a counter each
            // time a contact on that geom has three or more points.
            if (floorGeom1.CollisionWarningCnt > 0) { floorGeom1.CollisionWarningCnt--; }
            if (floorGeom2.CollisionWarningCnt > 0) { floorGeom2.CollisionWarningCnt--; }
            if (floorGeom3.CollisionWarningCnt > 0) { floorGeom3.CollisionWarningCnt--; }
            if (floorGeom4.CollisionWarningCnt > 0) { floorGeom4.CollisionWarningCnt--; }
            if (floorGeom5.CollisionWarningCnt > 0) { floorGeom5.CollisionWarningCnt--; }
        }
		
		/// <summary>
		/// Start points sit four units up (negative Y is up). Indices 0 and 1 stand either side of
		/// centre at ±0.8 units (±137.2), and 2 and 3 farther out at ±2.6 units (±445.9); any other
		/// index shares index 0's spot.
		/// </summary>
		public override Vector2 AvatarInitialPosition(int idx)
		{
			Vector2 v = new Vector2(0.0f, -4.0f * Scenario.SCALE);
			switch (idx)
			{
				case 0:
				default:
					v.X = -0.8f * Scenario.SCALE;
					break;
				case 1:
					v.X = 0.8f * Scenario.SCALE;
					break;
				case 2:
					v.X = -2.6f * Scenario.SCALE;
					break;
				case 3:
					v.X = 2.6f * Scenario.SCALE;
					break;
			}
			return v;
		}
		
        /// <summary>
        /// Dispose resources
        /// </summary>
        public override void Dispose()
        {
            // Releases all five bodies, then their geoms, then the floor model.
            floorBody1.Dispose();
            floorBody2.Dispose();
            floorBody3.Dispose();
            floorBody4.Dispose();
            floorBody5.Dispose();
            floorGeom1.Dispose();
            floorGeom2.Dispose();
            floorGeom3.Dispose();
            floorGeom4.Dispose();
            floorGeom5.Dispose();
			
			floorPiece.Dispose();
        }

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
