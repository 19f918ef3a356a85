/*
 * Builds the static walls, tracks which caps the ball has collected, keeps a trail of dots along
 * the ball's path, tallies caps against upgrade prices and writes save data. setupWall loads
 * content and adds bodies and geoms to the simulator, so both must exist before it runs. setDot
 * fills DotPosition in order up to totaldots, resetDots clears it, and drawDots treats the first
 * zero entry as the end of the trail. GetCapsAfterPurchases subtracts the same per-upgrade prices
 * that getCostOfUpgrade returns.
 */
#region Using Statements
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using EasyStorage;
#endregion
namespace SimpleGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public struct GameData {
            public decimal L1;
            public decimal L2;
            public decimal L3;
            public decimal L4;
            public decimal L5;
            public bool training;
        }

        /// <summary>
        /// Type picks the texture and collision shape: 0 and 1 are mirrored diagonal strips, 2 and
        /// 3 are rectangles sized to the texture; any other Type leaves slot number untouched.
        /// Every wall gets mass 120 and the same bounce and friction, and is made static only after
        /// its geom is added.
        /// </summary>
        void setupWall(int X, int Y, int Type, int number) {
            if (Type == 0) {
                WallTexture[number] = Content.Load<Texture2D>("Walls/WallAngle1");
                WallOrigin[number] = new Vector2(WallTexture[number].Width / 2, WallTexture[number].Height / 2);

                WallBody[number] = BodyFactory.Instance.CreateRectangleBody(WallTexture[number].Height,WallTexture[number].Width, 120);
                WallBody[number].Position = new Vector2(X, Y);
                simulator.Add(WallBody[number]);
                // Points are relative to the body centre and outline a thin strip from lower left
                // (-60,85) to upper right (75,-50), since screen Y grows downward.
                // SubDivideEdges(10) adds points along the long edges before the geom is built.
                Vertices v = new Vertices();
                v.Add(new Vector2(0 - 60, 0 + 85));
                v.Add(new Vector2(0 + 75, 0 - 50));
                v.Add(new Vector2(0 + 55, 0 - 75));
                v.Add(new Vector2(0 - 85, 0 + 65));
                v.SubDivideEdges(10);
                WallGeom[number] = new Geom(WallBody[number], v, 50);
                // Restitution 1 makes the ball bounce off a wall with full speed.
                WallGeom[number].RestitutionCoefficient = 1f;
                WallGeom[number].FrictionCoefficient = 1.5f;
                simulator.Add(WallGeom[number]);
                WallBody[number].IsStatic = true;
            } 
            else if (Type == 1) {
                WallTexture[number] = Content.Load<Texture2D>("Walls/WallAngle2");
                WallOrigin[number] = new Vector2(WallTexture[number].Width / 2, WallTexture[number].Height / 2);

                WallBody[number] = BodyFactory.Instance.CreateRectangleBody(WallTexture[number].Height, WallTexture[number].Width, 120);
                WallBody[number].Position = new Vector2(X, Y);
                simulator.Add(WallBody[number]);
                // Mirror of the Type 0 strip, running from upper left (-75,-50) to lower right
                // (85,65).
                Vertices v = new Vertices();
                v.Add(new Vector2(0 + 60, 0 + 85));
                v.Add(new Vector2(0 + 85, 0 + 65));
                v.Add(new Vector2(0 - 55, 0 - 75));
                v.Add(new Vector2(0 - 75, 0 - 50));
                v.SubDivideEdges(10);
                WallGeom[number] = new Geom(WallBody[number], v, 50);
                WallGeom[number].RestitutionCoefficient = 1f;
                WallGeom[number].FrictionCoefficient = 1.5f;
                simulator.Add(WallGeom[number]);
                WallBody[number].IsStatic = true;
            }
            else if (Type == 2) {
                WallTexture[number] = Content.Load<Texture2D>("Walls/WallHor");
                WallOrigin[number] = new Vector2(WallTexture[number].Width / 2, WallTexture[number].Height / 2);

                WallBody[number] = BodyFactory.Instance.CreateRectangleBody(WallTexture[number].Height, WallTexture[number].Width, 120);
                WallBody[number].Position = new Vector2(X, Y);
                simulator.Add(WallBody[number]);

                // The geom here takes width then height straight from the texture.
                WallGeom[number] = GeomFactory.Instance.CreateRectangleGeom(WallBody[number], WallTexture[number].Width, WallTexture[number].Height);

                WallGeom[number].RestitutionCoefficient = 1f;
                WallGeom[number].FrictionCoefficient = 1.5f;
                simulator.Add(WallGeom[number]);
                WallBody[number].IsStatic = true;
            }
            else if (Type == 3) {
                WallTexture[number] = Content.Load<Texture2D>("Walls/WallVert");
                WallOrigin[number] = new Vector2(WallTexture[number].Width / 2, WallTexture[number].Height / 2);

                WallBody[number] = BodyFactory.Instance.CreateRectangleBody(WallTexture[number].Height, WallTexture[number].Width, 120);
                WallBody[number].Position = new Vector2(X, Y);
                simulator.Add(WallBody[number]);
                WallGeom[number] = GeomFactory.Instance.CreateRectangleGeom(WallBody[number], WallTexture[number].Width, WallTexture[number].Height);

                WallGeom[number].RestitutionCoefficient = 1f;
                WallGeom[number].FrictionCoefficient = 1.5f;
                simulator.Add(WallGeom[number]);
                WallBody[number].IsStatic = true;
            } 
        }

        /// <summary>
        /// Caps are checked only above level 1, three per level. The CapHit test makes the sound
        /// play once per cap, even while the ball stays in contact over several updates.
        /// </summary>
        void CheckCapCollisions() {
            if (level > 1) {
                for (int i = 0; i < 3; i++) {
                    if (PingpongballGeom.Collide(CapGeom[i]) && CapHit[i] == false) {
                        CapHit[i] = true;
                        soundBank.PlayCue("Cap");
                    }             
                }
            }
        }

        /// <summary>
        /// Zeroing every entry matters because drawDots stops at the first zero position, so the
        /// trail is empty after this call.
        /// </summary>
        void resetDots() {
            for (int i = 0; i < totaldots; i++) {
                DotPosition[i] = new Vector2(0, 0);
            }
            currentDot = 0;
            DotTimer = 0;
            startdots = true;
        }

        /// <summary>
        /// Appends the ball's current position; once totaldots entries are filled, further calls
        /// are ignored.
        /// </summary>
        void setDot() {
            if (currentDot < totaldots) {
                DotPosition[currentDot] = new Vector2(PingpongballGeom.Position.X, PingpongballGeom.Position.Y);
                currentDot++;
            }
        }

        /// <summary>
        /// Runs only when setting[3] is 1. Entry 0 is always examined, then the loop moves on while
        /// the next entry is non-zero and stops at the last index. X shifts the dot before scaling,
        /// then Position is added: a dot at (100,50) with X=-20, scale 0.5 and Position (10,0)
        /// draws at (50,25).
        /// </summary>
        void drawDots(int X, int Y, float scale,Vector2 Position) {
            if (setting[3] == 1) {
                int i = 0;
                do {
                    // The bounds test uses the stored position without X, so dots outside 0–3372
                    // by 0–720 are skipped.
                    if (DotPosition[i].X > 0 && DotPosition[i].X < 3372 && DotPosition[i].Y > 0 && DotPosition[i].Y < 720) {
                        // Origin (10,10) centres the dot texture on the point.
                        spriteBatch.Draw(dot, new Vector2(DotPosition[i].X + X, DotPosition[i].Y) * scale + Position, null, new Color(200, 200, 200, 200), 0f, new Vector2(10, 10), scale, SpriteEffects.None, 0f);
                    }
                    if (i < totaldots - 1) {
                        i++;
                    } else { break; }
                } while (DotPosition[i] != Vector2.Zero);
            }
        }
 
        /// <summary>
        /// Counts the flags set among the three caps; caps 0 and 2 hit gives 2.
        /// </summary>
        int countCaps() {
            int ret=0;

            if (CapHit[0] == true)
                ret += 1;

            if (CapHit[1] == true)
                ret += 1;

            if (CapHit[2] == true)
                ret += 1;


            return ret;
        }

        /// <summary>
        /// Sums the caps recorded for every level.
        /// </summary>
        int CalculateTotalCaps() {
            int total = 0;

            for (int i = 0; i < TOTALLEVELS; i++) {
                total += numOfCapsPerLevel[i];
            }

            return total;
        }

        int GetCapsAfterPurchases() {
            int total = CalculateTotalCaps();
          // Get Caps then subtract any previous purchases
            if (unlocked[0] == true) { total -= 3; }
            if (unlocked[1] == true) { total -= 3; }
            if (unlocked[2] == true) { total -= 5; }
            if (unlocked[3] == true) { total -= 5; }
            if (unlocked[4] == true) { total -= 7; }
            if (unlocked[5] == true) { total -= 7; }
            if (unlocked[6] == true) { total -= 10; }

            return total;
        }

        /// <summary>
        /// Prices match the deductions in GetCapsAfterPurchases; a selection outside 0–6 costs 0.
        /// </summary>
        int getCostOfUpgrade(int selection) {
            if (selection == 0) { return 3; }
            if (selection == 1) { return 3; }
            if (selection == 2) { return 5; }
            if (selection == 3) { return 5; }
            if (selection == 4) { return 7; }
            if (selection == 5) { return 7; }
            if (selection == 6) { return 10; }

            return 0;
        }

        /// <summary>
        /// Writes the unlocked upgrades and the caps of each level to the save stream, one value per line.
        /// </summary>
        /// <param name="stream">Usually FileStream.</param>
        void WriteSaveData(Stream stream) {
            // Disposing the writer also closes the stream. The first TOTALLEVELS-8 lines are
            // unlocked flags as True or False, then one cap count per level; code reading the file
            // must follow this order.
            using (StreamWriter writer = new StreamWriter(stream)) {
                for (int i = 0; i < TOTALLEVELS-8; i++) {
                    writer.WriteLine(unlocked[i]);
                }

                for (int i = 0; i < TOTALLEVELS; i++) {
                    writer.WriteLine(numOfCapsPerLevel[i]);
                }
            }
        }
    }
}
