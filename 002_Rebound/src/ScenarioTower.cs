/*
 * Builds a level from eleven identical static 2-by-1 rectangles in Cat10, kept in arrays, created
 * in one loop and then placed one by one. Seven form a ground row and four a raised row, and a
 * single tower_stage model is drawn for all of them. Update decays the warning counters
 * Items.CollisionEvent raises, and Dispose frees every block and the model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework.Graphics.PackedVector;


namespace Rebound
{
	class ScenarioTower : Scenario
    {
		RectangleBrush floorRectBrush;

        Body[] floorBody;
        Geom[] floorGeom;

        Piece floorPiece;
		
		/// <summary>
		/// Length of both arrays and bound of every loop; adding a block means raising it and
		/// adding one more position line below.
		/// </summary>
		int PIECES = 11;
		
		public ScenarioTower(GraphicsDevice graphicsDevice, PhysicsSimulator physicsSimulator, ContentManager content) :
			base(graphicsDevice, physicsSimulator, content)
		{
			floorBody = new Body[PIECES];
			floorGeom = new Geom[PIECES];
			// One brush serves every block because they all share one size.
			floorRectBrush = new RectangleBrush((int)(Scenario.SCALE * 2.0f), (int)(Scenario.SCALE * 1.0f), new Color(Color.White, 100), Color.Black);
			floorRectBrush.Load(graphicsDevice);
			for (int i = 0; i < PIECES; i++)
			{
				floorBody[i] = BodyFactory.Instance.CreateRectangleBody(physicsSimulator, Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f, 10.0f);
            	floorGeom[i] = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, floorBody[i], Scenario.SCALE * 2.0f, Scenario.SCALE * 1.0f);
            	floorBody[i].IsStatic = true;
            	floorGeom[i].FrictionCoefficient = 1.0f;
            	floorGeom[i].CollisionCategories = CollisionCategory.Cat10;
			}
			// cnt fills the array in order, and index 0 must stay the centre ground block because
			// the model is placed from it. The ground row at Y SCALE covers X -3 to 3 units, with
			// gaps up to 5 and blocks from 5 to 9 units on each side; the raised row at -3 units
			// covers 1 to 5 and -5 to -1, open over the middle.
			int cnt = 0;
			floorBody[cnt++].Position = new Vector2(0.0f * Scenario.SCALE, Scenario.SCALE * 1.0f);
			floorBody[cnt++].Position = new Vector2(2.0f * Scenario.SCALE, Scenario.SCALE * 1.0f);
			floorBody[cnt++].Position = new Vector2(6.0f * Scenario.SCALE, Scenario.SCALE * 1.0f);
			floorBody[cnt++].Position = new Vector2(8.0f * Scenario.SCALE, Scenario.SCALE * 1.0f);
			floorBody[cnt++].Position = new Vector2(-2.0f * Scenario.SCALE, Scenario.SCALE * 1.0f);
			floorBody[cnt++].Position = new Vector2(-6.0f * Scenario.SCALE, Scenario.SCALE * 1.0f);
			floorBody[cnt++].Position = new Vector2(-8.0f * Scenario.SCALE, Scenario.SCALE * 1.0f);
			floorBody[cnt++].Position = new Vector2(2.0f * Scenario.SCALE, -3.0f * Scenario.SCALE);
			floorBody[cnt++].Position = new Vector2(4.0f * Scenario.SCALE, -3.0f * Scenario.SCALE);
			floorBody[cnt++].Position = new Vector2(-2.0f * Scenario.SCALE, -3.0f * Scenario.SCALE);
			floorBody[cnt++].Position = new Vector2(-4.0f * Scenario.SCALE, -3.0f * Scenario.SCALE);

			floorPiece = new Piece(content, "tower_stage");
			// Block 0 at (0, 171.5) puts the model at (0, -0.5, 0).
			floorPiece.World = Matrix.CreateTranslation(floorBody[0].Position.X / Scenario.SCALE, -floorBody[0].Position.Y / Scenario.SCALE + Scenario.Y_OFFSET, 0.0f);
		}
		
	public override Vector3 Center()
        {
            return new Vector3(0.0f, 2.0f, 0.0f);
        }

		public override void Draw(GraphicsDevice graphics, Matrix view, Matrix projection)
        {
			floorPiece.Draw(graphics, view, projection);
        }

    	public override void DrawDebug(SpriteBatch spriteBatch)
        {
			for (int i = 0; i < PIECES; i++)
			{
            	floorRectBrush.Draw(spriteBatch, floorBody[i].Position, floorBody[i].Rotation);
			}
        }

		public override void Update()
        {
			for (int i = 0; i < PIECES; i++)
			{
	            // Lowers each counter by one per call and stops at zero.
	            if (floorGeom[i].CollisionWarningCnt > 0) { floorGeom[i].CollisionWarningCnt--; }
			}
        }
		
		public override Vector2 AvatarInitialPosition(int idx)
		{
			// Start points sit eight units up; the X values ±2 and ±4 units are the centres of the
			// raised blocks, so the avatars start above that row. Unknown indices reuse index 0's
			// spot.
			Vector2 v = new Vector2(0.0f, -8.0f * Scenario.SCALE);
			switch (idx)
			{
				case 0:
				default:
					v.X = -4.0f * Scenario.SCALE;
					break;
				case 1:
					v.X = -2.0f * Scenario.SCALE;
					break;
				case 2:
					v.X = 2.0f * Scenario.SCALE;
					break;
				case 3:
					v.X = 4.0f * Scenario.SCALE;
					break;
			}
			return v;
		}
		
        /// <summary>
        /// Dispose resources
        /// </summary>
        public override void Dispose()
        {
			// Bodies first, then geoms, then the model.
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
