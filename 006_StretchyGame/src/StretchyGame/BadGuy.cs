/*
 * Drives an enemy that runs along the world's path near the hero, picks a tile, holds a laser on
 * it for a fixed time and then destroys it. Each Update first puts the enemy back behind the hero
 * if it has strayed too far, unless it is mid-shot, then steers it with Move, runs Think and
 * updates the laser. Think either advances the shot timer or calls Decision, which chooses between
 * catching up, escaping and firing. A shot runs FireStart, UpdateTargets and then FireOn; FireEnd
 * clears the tile, releases any hero arm holding it and calls Decision again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OverlayDrawing;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

using Obbenix.Geometry;
using Obbenix.Graphics;

namespace StretchyGame
{
    class BadGuy
    {
        /// <summary>
        /// Seconds a shot is held; FireUpdate calls FireEnd once fireTimer passes this, on the
        /// first frame strictly after it.
        /// </summary>
        private const float fireTime = 1.5f;

        /// <summary>
        /// The enemy's horizontal offset from the hero, from 512 units behind up to level with him,
        /// inside which Decision starts shots; further behind it switches to CatchUp. LineUpBlock
        /// speed is also scaled across this range.
        /// </summary>
        private const float firingRangeMin = -512.0f;
        private const float firingRangeMax = 0.0f;

        // Number of columns to target, and how many of them lie behind Hero
        private const int targetColumnCount = 7;
        private const int targetColumnBack = 3;

        // If the distance to Hero grows beyond this value,
        //  the bad guy is put back behind Hero.
        private const float maxDistance = 873.6f;

        /// <summary>
        /// Base CatchUp speed, and the value passed to Trim on the steering acceleration in Move.
        /// </summary>
        private const float nominalAcceleration = 300.0f;

        // How long to look ahead for steering
        private const float lookAheadTime = 1.1f;

        // Various important internal values
        private ContinuousWorld world;
        private Hero hero;
        private ExplodingTiles explosions;
        private BadGuyLaser laser;

        // How long since we fired.
        private float fireTimer;

        /// <summary>
        /// Column (X) and row (Y) of the tile under fire; Rebase remaps the column.
        /// </summary>
        private Point target;
        /// <summary>
        /// FireOn enters LineUpBlock, which is left only when FireEnd calls Decision. CatchUp and
        /// Escape change through Decision every frame, or through Reset.
        /// </summary>
        private enum State
        {
            CatchUp,
            LineUpBlock,
            Escape,
        }
        private State state;

        // List of candidate blocks for firing upon
        private List<Point> viableTargets = new List<Point>();

        // Exported state
        Vector2 position;
        Vector2 velocity;
        Vector2 lastAcceleration;

        // Constructor 
        public BadGuy(ContinuousWorld world, Hero hero, ExplodingTiles explosions, ContentManager content)
        {
            this.world = world;
            this.hero = hero;
            this.explosions = explosions;
            this.laser = new BadGuyLaser( this );

            laser.LoadContent( content );

            Reset();
        }

        /// <summary>
        /// AI Decisions...
        /// </summary>

        private void FireStart()
        {
            // The candidate list is rebuilt from scratch on each shot, so it reflects the hero's
            // current column and the current tiles.
            UpdateTargets();

            if (viableTargets.Count == 0)
            {
                GoToState(State.Escape);
            }
            else
            {
                // Picks uniformly at random; Count is non-zero on this branch.
                var targetIndex = Game1.RNG.Next(viableTargets.Count);
                
                FireOn(viableTargets[targetIndex]);
            }
        }

        /// <summary>
        /// Restarts the timer and aims the laser at the tile's box. Calling it while already in
        /// LineUpBlock just retargets, because GoToState ignores a move to the same state.
        /// </summary>
        public void FireOn(Point t)
        {
            fireTimer = 0;
            target = t;

            var targetAABB = world.GetAABBFor( target.X, target.Y );

            laser.SetTarget(targetAABB);

            GoToState(State.LineUpBlock);
        }

        private void FireUpdate(float deltaTime)
        {
            fireTimer += deltaTime;

            if (fireTimer > fireTime)
            {
                FireEnd();
            }
        }

        private static void DisconnectFromDestroyedBlock (Arm arm, int x, int y)
        {
            var grabbed = arm.GrabbedTile;

            if (grabbed != null &&
                grabbed.X == x &&
                grabbed.Y == y)
            {
                arm.BeginRetract();
            }
        }

        private void FireEnd()
        {
            // Read before ClearTile, since the tile is gone afterwards.
            var firingAtGirder = world.IsGirderAt(target.X, target.Y);

            explosions.AddExplosion(world.TileCenter(target.X, target.Y), laser.LastPointOnTarget, firingAtGirder);
            world.ClearTile(target.X, target.Y);

            // Either arm may be absent; any present arm that holds the cleared tile retracts, and
            // the grabbed tile is matched by its grid X and Y.
            if (hero.leftArm != null)
            {
                DisconnectFromDestroyedBlock(hero.leftArm, target.X, target.Y);
            }

            if (hero.rightArm != null)
            {
                DisconnectFromDestroyedBlock(hero.rightArm, target.X, target.Y);
            }

            // Chooses the next state at once, which may start another shot straight away.
            Decision();
        }

        /// <summary>
        /// AI 'state' and animation
        /// </summary>

        private void GoToState(State state)
        {
            // Moving to the current state does nothing; otherwise the method only assigns the
            // field.
            var oldState = this.state;

            if (oldState == state)
            {
                return;
            }

            this.state = state;
        }

        private float HorizontalPositionFromHero
        {
            // 0 = equal to hero's x coordinate
            // -ve = to the left
            // +ve = to the right
            get { return position.X - hero.Position.X; }
        }

        /// <summary>
        /// Scales the world's difficulty so that 15 maps to 1.0; e.g. a difficulty of 6 gives 0.4.
        /// </summary>
        private float DifficultyLevel
        {
            get { return world.Difficulty / 15.0f; }
        }

        /// <summary>
        /// CatchUp returns 300 plus 150 per difficulty level. LineUpBlock clamps the offset to
        /// [-512,0] and maps it so that 512 behind gives 50 and level with the hero gives 0, then
        /// adds 100 per level; e.g. offset -256 at level 0.4 gives 25 + 40 = 65. Escape returns
        /// 1000 within 256 units of the hero and 650 otherwise.
        /// </summary>
        private float DesiredVelocity
        {
            get
            {
                switch (this.state)
                {
                    case State.CatchUp:
                    default:
                        {
                            return nominalAcceleration + DifficultyLevel * 150;
                        }
                        
                    case State.LineUpBlock:
                        {
                            var clamped = MathHelper.Clamp(HorizontalPositionFromHero, firingRangeMin, firingRangeMax);
                            var normalized = (clamped - firingRangeMin) / (firingRangeMax - firingRangeMin);
                            var invNormalized = 1.0f - normalized;
                            return invNormalized * 50.0f + DifficultyLevel * 100;
                        }

                    case State.Escape:
                        {
                            var heroDistance = Vector2.Distance(hero.Position, position);

                            if (heroDistance < 256)
                            {
                                return 1000;
                            }
                            else
                            {
                                return 650;
                            }
                        }
                }
            }
        }

        /// <summary>
        /// True when the row of the hero's last grab is below PathBottom+2 for that column, so a
        /// grab at row PathBottom+1 still counts as below.
        /// </summary>
        private bool HeroBelowPath
        {
            get
            {
                var heroBelowPath = hero.LastGrab.Y < world.PathBottom(hero.LastGrab.X) + 2;
                return heroBelowPath;
            }
        }

        /// <summary>
        /// Escape lasts until the enemy is more than 256 units behind the hero and then becomes
        /// CatchUp. In the other states, being within 64 units of the hero means Escape; so does
        /// being more than 64 units ahead while the hero is not below the path. More than 512
        /// behind means CatchUp, and anything else starts a shot.
        /// </summary>
        private void Decision()
        {
            if (this.state == State.Escape)
            {
                if (HorizontalPositionFromHero < -256)
                {
                    GoToState(State.CatchUp);
                }

                return;
            }

            {
                var heroDistance = Vector2.Distance(hero.Position, position);

                if (heroDistance < 64)
                {
                    GoToState(State.Escape);
                    return;
                }
            }

            if (!HeroBelowPath && HorizontalPositionFromHero > 64)
            {
                // I may be above the hero...

                // It's no good trying to chase if our height is different,
                // it is quite naive and doesn't do vertical corrections for now.

                GoToState(State.Escape);
            }
            else if (HorizontalPositionFromHero < firingRangeMin)
            {
                GoToState(State.CatchUp);
            }
            else
            {
                FireStart();
            }
        }

        /// <summary>
        /// Called every frame, so outside LineUpBlock Decision is re-evaluated each frame and can
        /// start a shot at once.
        /// </summary>
        private void Think(float deltaTime)
        {
            if (this.state == State.LineUpBlock)
            {
                FireUpdate(deltaTime);
            }
            else
            {
                Decision();
            }
        }

        /// <summary>
        /// Movement / steering
        /// </summary>

        private void AddRangeToTargets (int begin, int end, bool belowPath, bool abovePath)
        {
            // For each column in [begin,end) this adds at most one tile per direction. Scanning up
            // from PathBottom+2 it takes the first solid tile below row 7; scanning down from
            // PathBottom+1 to row 0 it takes the first solid tile.
            for (int t = begin; t < end; ++t)
            {
                var path = world.PathBottom(t);
                int h = path + 2;

                if (abovePath)
                {
                    for (int i = h; i < targetColumnCount; ++i)
                    {
                        if (world.GetTile(t, i) == true)
                        {
                            viableTargets.Add(new Point(t, i));
                            break;
                        }
                    }
                }

                if (belowPath)
                {
                    for (int i = h-1; i >= 0; i--)
                    {
                        if (world.GetTile(t, i) == true)
                        {
                            viableTargets.Add(new Point(t, i));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks at seven columns starting three to the left of the hero's column; e.g. a hero in
        /// column 10 gives columns 7 to 13. When the hero is below the path it tries, in order,
        /// tiles under the path in his last grabbed column, tiles under the path in view, then
        /// tiles above it; otherwise it takes both kinds from all seven columns.
        /// </summary>
        private void UpdateTargets()
        {
            viableTargets.Clear();

            var heroColumn = world.ColumnAt(hero.Position.X);
            var beginColumn = heroColumn - targetColumnBack;
            var endColumn = beginColumn + targetColumnCount;

            if (this.HeroBelowPath)
            {
                // Add only blocks below path in column under hero...
                AddRangeToTargets(hero.LastGrab.X, hero.LastGrab.X+1, true, false);

                if (viableTargets.Count == 0)
                {
                    // .. add all blocks below path in sight...
                    AddRangeToTargets( beginColumn, endColumn, true, false );
                }

                if (viableTargets.Count == 0)
                {
                    // .. or as a last resort, any at all in sight...
                    AddRangeToTargets( beginColumn, endColumn, false, true );
                }
            }
            else
            {
                AddRangeToTargets(beginColumn, endColumn, true, true);
            }
        }

        /// <summary>
        /// Advances position with the old velocity, then steers toward an aim point. Velocity
        /// toward that point is set to DesiredVelocity, and the acceleration that would reach it in
        /// one step is passed through Trim before being integrated.
        /// </summary>
        public void Move(float deltaTime)
        {
            const int lookAheadDivisor = 4;

            // F = m*a
            // a = f/m
            // v = integrate(a)
            // p = integrate(v)

            position += velocity * deltaTime;

            float x;

            if (this.state == State.LineUpBlock && HeroBelowPath)
            {
                x = world.ColumnCenter(target.X);
            }
            else
            {
                // The look-ahead uses at least a quarter of DesiredVelocity, so the aim point
                // stays ahead even when slow; e.g. a desired speed of 300 with velocity.X 200
                // gives position.X + 200*1.1 = position.X + 220.
                x = position.X + Math.Max(this.DesiredVelocity / lookAheadDivisor, velocity.X) * lookAheadTime;
            }

            // The aim point's Y is the path center at that x, so the enemy follows the path's
            // height.
            var posInFuture = new Vector2(x, world.PathCenter(x));

            var targetVelocity = posInFuture - position;

            targetVelocity.Normalize();
            targetVelocity *= DesiredVelocity;

            // Dividing by deltaTime gives the acceleration that would close the whole velocity gap
            // in this single step.
            var targetAccel = (targetVelocity - velocity) / deltaTime;
            targetAccel = targetAccel.Trim(nominalAcceleration);

            this.lastAcceleration = targetAccel;

            velocity += targetAccel * deltaTime;
        }

        public Vector2 Position
        {
            get { return position; }
        }

        private void Reset()
        {
            // Places the enemy 10 units inside maxDistance behind the hero's body, on the path
            // center. The state is assigned last, so the starting speed is DesiredVelocity for the
            // state held before the reset.
            position.X = hero.body.Position.X - maxDistance + 10;
            position.Y = world.PathCenter(position.X);

            velocity.X = DesiredVelocity;
            velocity.Y = 0;

            state = State.CatchUp;
        }

        public void Update(Camera camera, float deltaTime)
        {
            // If badguy gets too far behind or goes ahead of Hero
            //  while he's not lining up a block, then just put him
            //  back where he should be.
            if (position.X < hero.Position.X - maxDistance ||
                position.X > hero.Position.X + maxDistance)
            {
                // Skipped in LineUpBlock because Reset would switch to CatchUp and abandon the
                // shot in progress.
                if (this.state != State.LineUpBlock)
                {
                    Reset();
                }
            }

            // Move runs before Think, so decisions use this frame's position; the laser updates
            // last.
            Move(deltaTime);
            Think(deltaTime);
            laser.Update( camera, deltaTime );
        }

        public void Draw(Camera camera, SpriteBatch sb)
        {
            laser.Draw( camera, sb );
        }

        /// <summary>
        /// Debug view: orange outlines mark candidate tiles while a shot is held; the hero's last
        /// grabbed tile is yellow-green when he is below the path and green otherwise; and state,
        /// offset, speed and acceleration are printed near the top-left of the view.
        /// </summary>
        public void FillInfoOverlay(Camera camera, Overlay overlay)
        {
            if (this.state == State.LineUpBlock)
            {
                foreach (var p in viableTargets)
                {
                    overlay.Outline(Color.Orange, AABB.CreateBySize(world.TileCenter(p.X, p.Y), new Vector2(WorldTile.tileSize - 7)));
                }
            }

            overlay.Outline ((HeroBelowPath ? Color.YellowGreen : Color.Green).Alpha(0.75f), AABB.CreateBySize(world.TileCenter(hero.LastGrab.X, hero.LastGrab.Y), new Vector2(WorldTile.tileSize - 12)));

            overlay.Text (camera.ProjectionToWorld (new Vector2(-0.8f, 0.8f)),
                          "State = " + state + "\n" +
                          "H-Dist = " + HorizontalPositionFromHero + "\n" +
                          "Speed = " + velocity.Length() + "\n" +
                          "Acc = " + lastAcceleration.Length()
                          , Alignment.TopLeft);
        }

        /// <summary>
        /// The position and the laser shift by worldDelta, and the target column is remapped by
        /// sliceDelta. The candidate list is cleared rather than remapped, and the next
        /// UpdateTargets rebuilds it.
        /// </summary>
        public void Rebase(Vector2 worldDelta, int sliceDelta)
        {
            position += worldDelta;

            target.X = ContinuousWorld.RebaseXCoordinate(target.X, sliceDelta);

            viableTargets.Clear();

            laser.Rebase(worldDelta);
        }
    }
}
