/*
 * Loads every texture and font the game draws through the content manager and sets the physics
 * simulator's downward gravity from setting[1]. When gamestate is 3 it also builds the Farseer
 * physics scene, all held in fields of the partial Game1 class: a static table, a ball whose
 * material comes from setting[0], a cue body, the cups, and per-level cap positions and walls.
 * Levels 2 to 16 first assign all three CapPosition entries and only then call setupCaps, followed
 * by their setupWall calls. The simulator and the textureFrame and upgradeFrame arrays must
 * already exist before this runs.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics;
using EasyStorage;


namespace SimpleGame
{
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// XNA content-loading override; it assigns the fields that drawing and update code read
		/// and registers bodies and geoms with the shared simulator, so calling it again would add
		/// a second set of physics objects.
		/// </summary>
		protected override void LoadContent()
		{
			

			// The sprite batch is tied to the current graphics device and is created before any
			// texture is needed.
			spriteBatch = new SpriteBatch(GraphicsDevice);
			// setting[1] picks gravity: 0 gives 600, 1 gives 300, 2 gives 1000 (positive Y points
			// down the screen). The three checks are separate ifs but only one value can match;
			// any other value leaves simulator.Gravity.Y as it was.
			if (setting[1] == 0)
			{
				simulator.Gravity.Y = 600f;
			}
			if (setting[1] == 1)
			{
				simulator.Gravity.Y = 300f;
			}
			if (setting[1] == 2)
			{
				simulator.Gravity.Y = 1000f;
			}
			// Asset names are relative to the Content root; ContentManager caches assets by name,
			// so loading the same name twice returns the same Texture2D instance.
			YButton = Content.Load<Texture2D> ("ButtonY");
			spin = Content.Load<Texture2D> ("Spin");
			spin2 = Content.Load<Texture2D> ("Spin2");
			spinoverlay = Content.Load<Texture2D>("SpinOverlay");  
			dot = Content.Load<Texture2D>("dot");
			locked = Content.Load<Texture2D>("locked");
			CapAnimation = Content.Load<Texture2D>("CapAnimation");
			fananimation = Content.Load<Texture2D>("fananimation");
			// The cue texture is loaded again in the gamestate 3 branch; with caching both loads
			// yield the same object.
			cuestickTexture = Content.Load<Texture2D>("table/cue");
			cuestick2Texture = Content.Load<Texture2D>("table/cue2");
			Pingpongball2Texture = Content.Load<Texture2D>("atom/Whiteball2");
			// Both back textures load the same "cup" asset and therefore share one texture
			// instance.
			cup1backTexture = Content.Load<Texture2D>("cup");
			cup2backTexture = Content.Load<Texture2D>("cup");
			shotglassbackTexture = Content.Load<Texture2D>("shotglassback");

			// Font paths use backslashes as separators, while the texture paths use forward
			// slashes.
			font = Content.Load<SpriteFont>("Font\\font");
			fontfinished = Content.Load<SpriteFont>("Font\\finishedlarge");
			fontfinishedlarge = Content.Load<SpriteFont>("Font\\finishednormal");
			fonttimer = Content.Load<SpriteFont>("Font\\fonttimer");
			levelfont = Content.Load<SpriteFont>("Font\\level");
			fonttimersmall = Content.Load<SpriteFont>("Font\\fonttimersmall");


			finishedscreen = Content.Load<Texture2D>("Menu/finishedscreen");
			instruction = Content.Load<Texture2D>("Menu/instruction");
			title = Content.Load<Texture2D>("Menu/title");
			buygame = Content.Load<Texture2D>("Menu/buygame");
			clearall = Content.Load<Texture2D>("Menu/clearall");
			showtrial1 = Content.Load<Texture2D>("Menu/showtrial1");
			drink1 = Content.Load<Texture2D>("background/drink1");
			drink2 = Content.Load<Texture2D>("background/drink2");
			arrow = Content.Load<Texture2D>("arrow");
			T1 = Content.Load<Texture2D>("Menu/level/t1");
			T2 = Content.Load<Texture2D>("Menu/level/t2");
			bar = Content.Load<Texture2D>("bar");
			barback = Content.Load<Texture2D>("barback");
			nameback = Content.Load<Texture2D>("nameback");

			bar2 = Content.Load<Texture2D>("bar2");
			smallcup = Content.Load<Texture2D>("smallcup");
			smallbeercup = Content.Load<Texture2D>("beer");
			powerbar = Content.Load<Texture2D>("power");
			cleardata1 = Content.Load<Texture2D>("Menu/level/cleardata");
			splashscreen = Content.Load<Texture2D>("Menu/Logo");
			
			//Menu
			lockimage = Content.Load<Texture2D>("lock");

			//levelmap
			background1 = Content.Load<Texture2D>("background/background1");
			background2 = Content.Load<Texture2D>("background/background2");
			background3 = Content.Load<Texture2D>("background/background3");
			background4 = Content.Load<Texture2D>("background/background4");

			howtoplay1 = Content.Load<Texture2D>("Menu/howtoplay/1");
			howtoplay2 = Content.Load<Texture2D>("Menu/howtoplay/2");
			howtoplay3 = Content.Load<Texture2D>("Menu/howtoplay/3");
			howtoplay4 = Content.Load<Texture2D>("Menu/howtoplay/4");



			level1 = Content.Load<Texture2D>("background/level1");
			level2 = Content.Load<Texture2D>("background/level2");
			level3 = Content.Load<Texture2D>("background/level3");
			level4 = Content.Load<Texture2D>("background/level4");
			level5 = Content.Load<Texture2D>("background/level5");
			minimapOverlay = Content.Load<Texture2D>("background/minimapoverlay");
			menuoverlay = Content.Load<Texture2D>("Menu/menuoverlay");
			small1 = Content.Load<Texture2D>("background/1small");
			small2 = Content.Load<Texture2D>("background/2small");
			small3 = Content.Load<Texture2D>("background/3small");
			small4 = Content.Load<Texture2D>("background/4small");
			small5 = Content.Load<Texture2D>("background/6small");
			black = Content.Load<Texture2D>("background/black");

			menuFrame = Content.Load<Texture2D>("Frames/default");
			// textureFrame must have at least 15 slots; index n holds asset Frames/(n+1), e.g.
			// index 14 is Frames/15.
			textureFrame[0] =  Content.Load<Texture2D>("Frames/1");
			textureFrame[1] = Content.Load<Texture2D>("Frames/2");
			textureFrame[2] = Content.Load<Texture2D>("Frames/3");
			textureFrame[3] = Content.Load<Texture2D>("Frames/4");
			textureFrame[4] = Content.Load<Texture2D>("Frames/5");
			textureFrame[5] = Content.Load<Texture2D>("Frames/6");
			textureFrame[6] = Content.Load<Texture2D>("Frames/7");
			textureFrame[7] = Content.Load<Texture2D>("Frames/8");
			textureFrame[8] = Content.Load<Texture2D>("Frames/9");
			textureFrame[9] = Content.Load<Texture2D>("Frames/10");
			textureFrame[10] = Content.Load<Texture2D>("Frames/11");
			textureFrame[11] = Content.Load<Texture2D>("Frames/12");
			textureFrame[12] = Content.Load<Texture2D>("Frames/13");
			textureFrame[13] = Content.Load<Texture2D>("Frames/14");
			textureFrame[14] = Content.Load<Texture2D>("Frames/15");
			
			// The locked frame textures are stored in separate fields, not in textureFrame.
			locked2 = Content.Load<Texture2D>("Frames/locked10");
			locked1 = Content.Load<Texture2D>("Frames/locked5");

			// upgradeFrame needs at least 7 slots; index 0 to 6 map to Upgrades/1 to Upgrades/7.
			upgradeFrame[0] = Content.Load<Texture2D>("Upgrades/1");
			upgradeFrame[1] = Content.Load<Texture2D>("Upgrades/2");
			upgradeFrame[2] = Content.Load<Texture2D>("Upgrades/3");
			upgradeFrame[3] = Content.Load<Texture2D>("Upgrades/4");
			upgradeFrame[4] = Content.Load<Texture2D>("Upgrades/5");
			upgradeFrame[5] = Content.Load<Texture2D>("Upgrades/6");
			upgradeFrame[6] = Content.Load<Texture2D>("Upgrades/7");
			
			// Both fields start on the background1 asset; because of caching, backgroundTexture
			// and currentbackground refer to the same texture.
			currentbackground = background1;
			backgroundTexture = Content.Load<Texture2D>("background/background1");
			// The rectangle is taken from the viewport size at load time and is not updated here
			// if the viewport later changes.
			viewportRect = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

			// Only gamestate 3 builds physics objects; in any other state this method loads
			// assets, sets gravity and the two rectangles, and nothing more.
			if (gamestate == 3)
			{
				// The ball starts at the left end (x 100) on player turns 1 and 2 and at the right
				// end (x 3200) for any other turn value; y is 163 either way.
				if (playerturn == 1 || playerturn == 2) {
					PingpongballXstart = 100;
					PingpongballYstart = 163;
				} else {
					PingpongballXstart = 3200;
					PingpongballYstart = 163;
				}
				// Five cups per side sit on one row at y 535, spaced 125 apart: side 1 runs x 250,
				// 375, 500, 625, 750 and side 2 runs 2550 to 3050 (2550 + 4 × 125).
				cup11Xstart = 250;
				cup11Ystart = 535;
				cup12Xstart = 375;
				cup12Ystart = 535;
				cup13Xstart = 500;
				cup13Ystart = 535;
				cup14Xstart = 625;
				cup14Ystart = 535;
				cup15Xstart = 750;
				cup15Ystart = 535;
				cup21Xstart = 2550;
				cup21Ystart = 535;
				cup22Xstart = 2675;
				cup22Ystart = 535;
				cup23Xstart = 2800;
				cup23Ystart = 535;
				cup24Xstart = 2925;
				cup24Ystart = 535;
				cup25Xstart = 3050;
				cup25Ystart = 535;
				
				// Table Physics
				
				// Bottom
				if (level <= 21)
				{
					// The table is built only for levels up to 21; above that the ball and cups
					// have no table body from this method.
					rectangleTexture = Content.Load<Texture2D>("table/bottom");
					// Origin is the texture centre, matching Farseer's body position, which is the
					// body's centre.
					rectangleOrigin = new Vector2(rectangleTexture.Width / 2, rectangleTexture.Height / 2);
					rectangleBody = BodyFactory.Instance.CreateRectangleBody(rectangleTexture.Height, rectangleTexture.Width, 1f);
					rectangleBody.Position = new Vector2(1641f, 650f);
					// Static, so gravity and collisions never move the table; its mass value has
					// no effect while static.
					rectangleBody.IsStatic = true;
					simulator.Add(rectangleBody);
					rectangleGeom = GeomFactory.Instance.CreateRectangleGeom(rectangleBody, rectangleTexture.Width, rectangleTexture.Height);
					// Restitution 0.5 and friction 1.3 are the table's surface response to the
					// ball and cups.
					rectangleGeom.RestitutionCoefficient = 0.5f;
					rectangleGeom.FrictionCoefficient = 1.3f;
					simulator.Add(rectangleGeom);
				}
				
				// setting[0] selects the ball: 0 normal (mass 1, restitution 0.6), 1 heavy (mass
				// 1.2, restitution 0.2, friction 5.5), 2 rubber (restitution 1, i.e. full bounce).
				// Any other value creates no ball here, leaving the ball fields as they were.
				if (setting[0] == 0) {
					//Common Normal Ball
					PingpongballTexture = Content.Load<Texture2D>("atom/Whiteball");
					PingpongballOrigin = new Vector2 (PingpongballTexture.Width / 2, PingpongballTexture.Height / 2);
					// The collision radius is half the texture width, so the drawn sprite and
					// physics circle match; the geom approximates the circle with 70 edges.
					PingpongballBody = BodyFactory.Instance.CreateCircleBody (PingpongballTexture.Width / 2, 1f);
					PingpongballBody.Position = new Vector2 (PingpongballXstart, PingpongballYstart);
					simulator.Add (PingpongballBody);
					PingpongballGeom = GeomFactory.Instance.CreateCircleGeom (PingpongballBody, PingpongballTexture.Width / 2, 70);
					PingpongballGeom.RestitutionCoefficient = 0.6f;
					PingpongballGeom.FrictionCoefficient = 0.5f;
					simulator.Add (PingpongballGeom);
					// The ball is made static after being added, so the simulator holds it at its
					// start position until that flag is cleared.
					PingpongballBody.IsStatic = true;
				} else if (setting[0] == 1) {
					//Heavy Ball
					PingpongballTexture = Content.Load<Texture2D> ("atom/Leadball");
					PingpongballOrigin = new Vector2 (PingpongballTexture.Width / 2, PingpongballTexture.Height / 2);
					PingpongballBody = BodyFactory.Instance.CreateCircleBody (PingpongballTexture.Width / 2, 1.2f);
					PingpongballBody.Position = new Vector2 (PingpongballXstart, PingpongballYstart);
					simulator.Add (PingpongballBody);
					PingpongballGeom = GeomFactory.Instance.CreateCircleGeom (PingpongballBody, PingpongballTexture.Width / 2, 70);
					PingpongballGeom.RestitutionCoefficient = 0.2f;
					PingpongballGeom.FrictionCoefficient = 5.5f;
					simulator.Add (PingpongballGeom);
					PingpongballBody.IsStatic = true;
				} else if (setting[0] == 2) {
					//Rubber Ball
					PingpongballTexture = Content.Load<Texture2D>("atom/Bouncyball");
					PingpongballOrigin = new Vector2(PingpongballTexture.Width / 2, PingpongballTexture.Height / 2);
					PingpongballBody = BodyFactory.Instance.CreateCircleBody(PingpongballTexture.Width / 2, 1f);
					PingpongballBody.Position = new Vector2(PingpongballXstart, PingpongballYstart);
					simulator.Add(PingpongballBody);
					PingpongballGeom = GeomFactory.Instance.CreateCircleGeom(PingpongballBody, PingpongballTexture.Width / 2, 70);
					PingpongballGeom.RestitutionCoefficient = 1f;
					PingpongballGeom.FrictionCoefficient = 0.5f;
					simulator.Add(PingpongballGeom);
					PingpongballBody.IsStatic = true;
				}
				
				//Cues
				cuestickTexture = Content.Load<Texture2D>("table/cue");
				cuestickOrigin = new Vector2(cuestickTexture.Width / 2, cuestickTexture.Height / 2);
				// The cue body is static at cuestickX, cuestickY; those fields must be set before
				// this point.
				cuestickBody = BodyFactory.Instance.CreateRectangleBody(cuestickTexture.Height, cuestickTexture.Width, 1f);
				cuestickBody.Position = new Vector2(cuestickX, cuestickY);
				cuestickBody.IsStatic = true;
				simulator.Add(cuestickBody);
				// The cue geom is given restitution and friction, but only the body is passed to
				// simulator.Add in this method.
				cuestickGeom = GeomFactory.Instance.CreateRectangleGeom(cuestickBody, cuestickTexture.Width, cuestickTexture.Height);
				cuestickGeom.RestitutionCoefficient = 0.3f;
				cuestickGeom.FrictionCoefficient = 0.5f;
				
				
				if (level == 1)
				{
					// Level 1 assigns cap positions but, unlike levels 2 to 16, makes no setupCaps
					// call.
					CapPosition[0] = new Vector2(762, 20062);
					CapPosition[1] = new Vector2(1498, 20279);
					CapPosition[2] = new Vector2(2447, 20557);

					// Cup21
					if (cup21ontable == true )
					{
						cup21Texture = Content.Load<Texture2D>("cupfront");
						cup21Origin = new Vector2(cup21Texture.Width / 2, cup21Texture.Height / 2);
						// A rectangle body of mass 20 supplies mass and inertia, while collision
						// uses the custom outline built below, not a rectangle.
						cup21Body = BodyFactory.Instance.CreateRectangleBody(cup21Texture.Height, cup21Texture.Width, 20f);
						
						// Body-local outline of a tapered cup open at the top (negative Y is up):
						// rim lips at y -73 from x -58 to 57, inner walls from (-48,-69) down to
						// (-31,70) and (31,70) up to (50,-69), outer base from (37,73) to
						// (-38,73). The open top lets the ball drop inside.
						Vertices v3 = new Vertices();
						v3.Add(new Vector2(-58, -73));
						v3.Add(new Vector2(-48, -69));
						v3.Add(new Vector2(-31, 70));
						v3.Add(new Vector2(31, 70));
						v3.Add(new Vector2(50, -69));
						v3.Add(new Vector2(57, -73));
						v3.Add(new Vector2(37, 73));
						v3.Add(new Vector2(-38, 73));
						// Edges are split so no segment is longer than 10 units, giving Farseer
						// enough points to test against; 11 is the geom's collision grid cell
						// size.
						v3.SubDivideEdges(10);
						cup21Geom = new Geom(cup21Body, v3, 11);
						// Position is set on the body after the geom is attached; the geom follows
						// the body.
						cup21Body.Position = new Vector2(cup21Xstart, cup21Ystart);
						simulator.Add(cup21Body);
						cup21Geom.RestitutionCoefficient = 0.3f;
						cup21Geom.FrictionCoefficient = 0.5f;
						simulator.Add(cup21Geom);
					}

					// Cup22
					if (cup22ontable == true)
					{
						// Every remaining cup repeats the cup21 outline, mass and material,
						// differing only in its fields and start position.
						cup22Texture = Content.Load<Texture2D>("cupfront");
						cup22Origin = new Vector2(cup22Texture.Width / 2, cup22Texture.Height / 2);
						cup22Body = BodyFactory.Instance.CreateRectangleBody(cup22Texture.Height, cup22Texture.Width, 20f);
						Vertices v2 = new Vertices();
						v2.Add(new Vector2(-58, -73));
						v2.Add(new Vector2(-48, -69));
						v2.Add(new Vector2(-31, 70));
						v2.Add(new Vector2(31, 70));
						v2.Add(new Vector2(50, -69));
						v2.Add(new Vector2(57, -73));
						v2.Add(new Vector2(37, 73));
						v2.Add(new Vector2(-38, 73));
						v2.SubDivideEdges(10);
						cup22Geom = new Geom(cup22Body, v2, 11);
						cup22Body.Position = new Vector2(cup22Xstart, cup22Ystart);
						simulator.Add(cup22Body);
						cup22Geom.RestitutionCoefficient = 0.3f;
						cup22Geom.FrictionCoefficient = 0.5f;
						simulator.Add(cup22Geom);
					}

					// Cup23
					if (cup23ontable == true)
					{
						cup23Texture = Content.Load<Texture2D>("cupfront");
						cup23Origin = new Vector2(cup23Texture.Width / 2, cup23Texture.Height / 2);
						cup23Body = BodyFactory.Instance.CreateRectangleBody(cup23Texture.Height, cup23Texture.Width, 20f);
						Vertices v4 = new Vertices();
						v4.Add(new Vector2(-58, -73));
						v4.Add(new Vector2(-48, -69));
						v4.Add(new Vector2(-31, 70));
						v4.Add(new Vector2(31, 70));
						v4.Add(new Vector2(50, -69));
						v4.Add(new Vector2(57, -73));
						v4.Add(new Vector2(37, 73));
						v4.Add(new Vector2(-38, 73));
						v4.SubDivideEdges(10);
						cup23Geom = new Geom(cup23Body, v4, 11);
						cup23Body.Position = new Vector2(cup23Xstart, cup23Ystart);
						simulator.Add(cup23Body);
						cup23Geom.RestitutionCoefficient = 0.3f;
						cup23Geom.FrictionCoefficient = 0.5f;
						simulator.Add(cup23Geom);
					}

					// Cup24
					if (cup24ontable == true)
					{
						cup24Texture = Content.Load<Texture2D>("cupfront");
						cup24Origin = new Vector2(cup24Texture.Width / 2, cup24Texture.Height / 2);
						cup24Body = BodyFactory.Instance.CreateRectangleBody(cup24Texture.Height, cup24Texture.Width, 20f);
						Vertices v5 = new Vertices();
						v5.Add(new Vector2(-58, -73));
						v5.Add(new Vector2(-48, -69));
						v5.Add(new Vector2(-31, 70));
						v5.Add(new Vector2(31, 70));
						v5.Add(new Vector2(50, -69));
						v5.Add(new Vector2(57, -73));
						v5.Add(new Vector2(37, 73));
						v5.Add(new Vector2(-38, 73));
						v5.SubDivideEdges(10);
						cup24Geom = new Geom(cup24Body, v5, 11);
						cup24Body.Position = new Vector2(cup24Xstart, cup24Ystart);
						simulator.Add(cup24Body);
						cup24Geom.RestitutionCoefficient = 0.3f;
						cup24Geom.FrictionCoefficient = 0.5f;
						simulator.Add(cup24Geom);
					}
					// Cup25
					if (cup25ontable == true)
					{
						cup25Texture = Content.Load<Texture2D>("cupfront");
						cup25Origin = new Vector2(cup25Texture.Width / 2, cup25Texture.Height / 2);
						cup25Body = BodyFactory.Instance.CreateRectangleBody(cup25Texture.Height, cup25Texture.Width, 20f);
						Vertices v6 = new Vertices();
						v6.Add(new Vector2(-58, -73));
						v6.Add(new Vector2(-48, -69));
						v6.Add(new Vector2(-31, 70));
						v6.Add(new Vector2(31, 70));
						v6.Add(new Vector2(50, -69));
						v6.Add(new Vector2(57, -73));
						v6.Add(new Vector2(37, 73));
						v6.Add(new Vector2(-38, 73));
						v6.SubDivideEdges(10);
						cup25Geom = new Geom(cup25Body, v6, 11);
						cup25Body.Position = new Vector2(cup25Xstart, cup25Ystart);
						simulator.Add(cup25Body);
						cup25Geom.RestitutionCoefficient = 0.3f;
						cup25Geom.FrictionCoefficient = 0.5f;
						simulator.Add(cup25Geom);
					}
					// Cup11
					if (cup11ontable == true)
					{
						// The side-1 cups (11 to 15) are built the same way at x 250 to 750.
						cup11Texture = Content.Load<Texture2D>("cupfront");
						cup11Origin = new Vector2(cup11Texture.Width / 2, cup11Texture.Height / 2);
						cup11Body = BodyFactory.Instance.CreateRectangleBody(cup11Texture.Height, cup11Texture.Width, 20f);
						Vertices v7 = new Vertices();
						v7.Add(new Vector2(-58, -73));
						v7.Add(new Vector2(-48, -69));
						v7.Add(new Vector2(-31, 70));
						v7.Add(new Vector2(31, 70));
						v7.Add(new Vector2(50, -69));
						v7.Add(new Vector2(57, -73));
						v7.Add(new Vector2(37, 73));
						v7.Add(new Vector2(-38, 73));
						v7.SubDivideEdges(10);
						cup11Geom = new Geom(cup11Body, v7, 11);
						cup11Body.Position = new Vector2(cup11Xstart, cup11Ystart);
						simulator.Add(cup11Body);
						cup11Geom.RestitutionCoefficient = 0.3f;
						cup11Geom.FrictionCoefficient = 0.5f;
						simulator.Add(cup11Geom);
					}
					// Cup12
					if (cup12ontable == true)
					{
						cup12Texture = Content.Load<Texture2D>("cupfront");
						cup12Origin = new Vector2(cup12Texture.Width / 2, cup12Texture.Height / 2);
						cup12Body = BodyFactory.Instance.CreateRectangleBody(cup12Texture.Height, cup12Texture.Width, 20f);
						Vertices v = new Vertices();
						v.Add(new Vector2(-58, -73));
						v.Add(new Vector2(-48, -69));
						v.Add(new Vector2(-31, 70));
						v.Add(new Vector2(31, 70));
						v.Add(new Vector2(50, -69));
						v.Add(new Vector2(57, -73));
						v.Add(new Vector2(37, 73));
						v.Add(new Vector2(-38, 73));
						v.SubDivideEdges(10);
						cup12Geom = new Geom(cup12Body, v, 11);
						cup12Body.Position = new Vector2(cup12Xstart, cup12Ystart);
						simulator.Add(cup12Body);
						cup12Geom.RestitutionCoefficient = 0.3f;
						cup12Geom.FrictionCoefficient = 0.5f;
						simulator.Add(cup12Geom);
					}
					// Cup13
					if (cup13ontable == true)
					{
						cup13Texture = Content.Load<Texture2D>("cupfront");
						cup13Origin = new Vector2(cup13Texture.Width / 2, cup13Texture.Height / 2);
						cup13Body = BodyFactory.Instance.CreateRectangleBody(cup13Texture.Height, cup13Texture.Width, 20f);
						Vertices v1 = new Vertices();
						v1.Add(new Vector2(-58, -73));
						v1.Add(new Vector2(-48, -69));
						v1.Add(new Vector2(-31, 70));
						v1.Add(new Vector2(31, 70));
						v1.Add(new Vector2(50, -69));
						v1.Add(new Vector2(57, -73));
						v1.Add(new Vector2(37, 73));
						v1.Add(new Vector2(-38, 73));
						v1.SubDivideEdges(10);
						cup13Geom = new Geom(cup13Body, v1, 11);
						cup13Body.Position = new Vector2(cup13Xstart, cup13Ystart);
						simulator.Add(cup13Body);
						cup13Geom.RestitutionCoefficient = 0.3f;
						cup13Geom.FrictionCoefficient = 0.5f;
						simulator.Add(cup13Geom);
					}
					
					// Cup14
					if (cup14ontable == true)
					{
						cup14Texture = Content.Load<Texture2D>("cupfront");
						cup14Origin = new Vector2(cup14Texture.Width / 2, cup14Texture.Height / 2);
						cup14Body = BodyFactory.Instance.CreateRectangleBody(cup14Texture.Height, cup14Texture.Width, 20f);
						Vertices v8 = new Vertices();
						v8.Add(new Vector2(-58, -73));
						v8.Add(new Vector2(-48, -69));
						v8.Add(new Vector2(-31, 70));
						v8.Add(new Vector2(31, 70));
						v8.Add(new Vector2(50, -69));
						v8.Add(new Vector2(57, -73));
						v8.Add(new Vector2(37, 73));
						v8.Add(new Vector2(-38, 73));
						v8.SubDivideEdges(10);
						cup14Geom = new Geom(cup14Body, v8, 11);
						cup14Body.Position = new Vector2(cup14Xstart, cup14Ystart);
						simulator.Add(cup14Body);
						cup14Geom.RestitutionCoefficient = 0.3f;
						cup14Geom.FrictionCoefficient = 0.5f;
						simulator.Add(cup14Geom);
					}

					// Cup15
					if (cup15ontable == true)
					{
						cup15Texture = Content.Load<Texture2D>("cupfront");
						cup15Origin = new Vector2(cup15Texture.Width / 2, cup15Texture.Height / 2);
						cup15Body = BodyFactory.Instance.CreateRectangleBody(cup15Texture.Height, cup15Texture.Width, 20f);
						Vertices v9 = new Vertices();
						v9.Add(new Vector2(-58, -73));
						v9.Add(new Vector2(-48, -69));
						v9.Add(new Vector2(-31, 70));
						v9.Add(new Vector2(31, 70));
						v9.Add(new Vector2(50, -69));
						v9.Add(new Vector2(57, -73));
						v9.Add(new Vector2(37, 73));
						v9.Add(new Vector2(-38, 73));
						v9.SubDivideEdges(10);
						cup15Geom = new Geom(cup15Body, v9, 11);
						cup15Body.Position = new Vector2(cup15Xstart, cup15Ystart);
						simulator.Add(cup15Body);
						cup15Geom.RestitutionCoefficient = 0.3f;
						cup15Geom.FrictionCoefficient = 0.5f;
						simulator.Add(cup15Geom);
					}
				}
				else if (level > 1)
				{
					cup24Texture = Content.Load<Texture2D>("cupfront");
					cup24Origin = new Vector2(cup24Texture.Width / 2, cup24Texture.Height / 2);
					cup24Body = BodyFactory.Instance.CreateRectangleBody(cup24Texture.Height, cup24Texture.Width, 20f);
					Vertices v = new Vertices();
					v.Add(new Vector2(-58, -73));
					v.Add(new Vector2(-48, -69));
					v.Add(new Vector2(-31, 70));
					v.Add(new Vector2(31, 70));
					v.Add(new Vector2(50, -69));
					v.Add(new Vector2(57, -73));
					v.Add(new Vector2(37, 73));
					v.Add(new Vector2(-38, 73));
					v.SubDivideEdges(10);
					cup24Geom = new Geom(cup24Body, v, 11);
					cup24Body.Position = new Vector2(cup24Xstart, cup24Ystart);
					simulator.Add(cup24Body);
					cup24Geom.RestitutionCoefficient = 0.3f;
					cup24Geom.FrictionCoefficient = 0.5f;
					simulator.Add(cup24Geom);
				}
				// Level Changes
				
				if (level == 2)
				{
					// Level 2
					CapPosition[0] = new Vector2(762, 62);
					// Each level block overwrites all three CapPosition entries before setupCaps
					// reads the shared array.
					CapPosition[1] = new Vector2(1498, 279);
					CapPosition[2] = new Vector2(2447, 557);
					setupCaps();

					// setupWall takes x and y and two further ints; the last one counts up from 0
					// for each extra wall in a level, as level 5 shows with 0 to 3.
					setupWall(1500, 360, 2, 0);
					
					
				}
				else if (level == 3)
				{
					// Level 3
					CapPosition[0] = new Vector2(2428, 575);
					CapPosition[1] = new Vector2(3146, 281);
					CapPosition[2] = new Vector2(2945, 204);
					setupCaps();
					setupWall(3200, 360, 0, 0);
				}
				// These are separate ifs rather than an else-if chain, but since level holds one
				// value only one block runs.
				if (level == 4)
				{
					CapPosition[0] = new Vector2(1007, 287);
					CapPosition[1] = new Vector2(1655, 578);
					CapPosition[2] = new Vector2(2499, 52);
					
					setupCaps();
					setupWall(1000, 360, 2, 0);
					
				}
				if (level == 5)
				{
					// Level 5 places the three caps on one row at y 298, about 250 apart, and four
					// walls from x 2100 to 2700 in steps of 200.
					CapPosition[0] = new Vector2(2085, 298);
					CapPosition[1] = new Vector2(2330, 298);
					CapPosition[2] = new Vector2(2591, 298);
					
					setupCaps();
					setupWall(2100, 360, 2, 0);
					
					setupWall(2300, 360, 2, 1);
					
					setupWall(2500, 360, 2, 2);
					
					setupWall(2700, 360, 2, 3);
				}
				if (level == 6)
				{
					// Level 6 uses a wall at the far right (x 3200, y 460) and a second higher
					// wall with third argument 3.
					CapPosition[0] = new Vector2(3150, 400);
					CapPosition[1] = new Vector2(2800, 220);
					CapPosition[2] = new Vector2(3000, 300);
					
					setupCaps();
					setupWall(3200, 460, 0, 0);
					setupWall(2700, 200, 3, 1);
				}
				if (level == 7)
				{
					// Level 7 sets caps only; no walls are added.
					CapPosition[0] = new Vector2(1348, 549);
					CapPosition[1] = new Vector2(2920, 422);
					CapPosition[2] = new Vector2(2920, 322);
					
					setupCaps();
					
				}
				if (level == 8)
				{
					// Level 8 repeats level 4's first wall and adds a second at x 1500.
					CapPosition[0] = new Vector2(1499, 281);
					CapPosition[1] = new Vector2(2438, 500);
					CapPosition[2] = new Vector2(2920, 422);
					
					setupCaps();
					setupWall(1000, 360, 2, 0);
					
					setupWall(1500, 360, 2, 1);
					
				}
				if (level == 9)
				{
					// Level 9 puts each cap at the x of one of its three walls, all at y 279
					// against walls at y 360.
					CapPosition[0] = new Vector2(1000, 279);
					CapPosition[1] = new Vector2(1500, 279);
					CapPosition[2] = new Vector2(2000, 279);
					
					setupCaps();
					setupWall(1000, 360, 2, 0);
					
					setupWall(1500, 360, 2, 1);
					
					setupWall(2000, 360, 2, 2);
					
				}
				if (level == 10)
				{
					// Level 10 has a single low wall at y 550.
					CapPosition[0] = new Vector2(1582, 557);
					CapPosition[1] = new Vector2(1900, 279);
					CapPosition[2] = new Vector2(2920, 422);
					
					setupCaps();
					setupWall(2000, 550, 3, 0);
					
				}
				if (level == 11)
				{
					// Level 11 pairs a wall near the first cap with one at the right end.
					CapPosition[0] = new Vector2(1400, 557);
					CapPosition[1] = new Vector2(3120, 350);
					CapPosition[2] = new Vector2(2920, 422);
					
					setupCaps();
					// wall
					setupWall(1400, 420, 3, 0);
					
					setupWall(3200, 360, 3, 1);
					
				}
				if (level == 12)
				{
					// Level 12 places two walls close to the first two caps.
					CapPosition[0] = new Vector2(900, 510);
					CapPosition[1] = new Vector2(1200, 360);
					CapPosition[2] = new Vector2(2920, 422);
					
					setupCaps();
					setupWall(800, 520, 3, 0);
					
					setupWall(1300, 360, 3, 1);
					
				}
				if (level == 13)
				{
					// Level 13 sets three caps on one row at y 325 with no walls.
					CapPosition[0] = new Vector2(981, 325);
					CapPosition[1] = new Vector2(1742, 325);
					CapPosition[2] = new Vector2(2445, 325);
					
					setupCaps();
					
				}
				if (level == 14)
				{
					// Level 14 uses third arguments 1 and 0 for its two walls, the only level to
					// use 1.
					CapPosition[0] = new Vector2(1938, 443);
					CapPosition[1] = new Vector2(1558, 443);
					CapPosition[2] = new Vector2(2920, 422);
					
					setupCaps();
					setupWall(1500, 510, 1, 0);
					
					setupWall(2000, 510, 0, 1);
					
				}
				
				if (level == 15)
				{
					// Level 15 keeps both active caps near the left end at x 500 to 700.
					CapPosition[0] = new Vector2(700, 503);
					CapPosition[1] = new Vector2(500, 560);
					CapPosition[2] = new Vector2(2920, 422);
					
					setupCaps();
					setupWall(500, 400, 3, 0);
					
				}
				if (level == 16)
				{
					// Level 16 puts two caps near the top at y 45 and a wall between them at x
					// 2500, y 100. Levels above 16 get no cap positions or walls in this method.
					CapPosition[0] = new Vector2(2450, 45);
					CapPosition[1] = new Vector2(2550, 45);
					CapPosition[2] = new Vector2(2920, 422);
					setupCaps();

					setupWall(2500, 100, 2, 0);
					
				}
			}
			// Computed for every gamestate after any physics setup; it spans the same full
			// viewport as viewportRect.
			backgroundRectangle = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

		}
	}





}
