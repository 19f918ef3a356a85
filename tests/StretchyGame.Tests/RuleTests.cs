using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Obbenix.Geometry;
using Xunit;
using static StretchyGame.Tests.Play;

namespace StretchyGame.Tests
{
    /// <summary>
    /// The rules the jobs rest on, on the game's own classes in a simulator of their own.
    /// </summary>
    public class RuleTests
    {
        static ContinuousWorld NewWorld(PhysicsSimulator physics, int difficulty)
        {
            var world = new ContinuousWorld(physics);
            world.SetupPhysics(physics);
            Set(world, "difficulty", difficulty);
            return world;
        }

        /// <summary>Moves the focus past the slices in play, so the world recycles one.</summary>
        static void ShiftAfter(ContinuousWorld world, PhysicsSimulator physics, double seconds)
        {
            world.FocusOn = (world.WorldBeginX / ContinuousWorld.sliceWidthTiles + 2.5f) * ContinuousWorld.sliceWidth + 1;
            world.Update(new Camera(), physics, seconds);
        }

        /// <summary>Walks from gap to gap as the builder checks them; every gap must be crossable.</summary>
        static void AssertCrossable(ContinuousWorld world, int beginX, int endX, int difficulty, bool top)
        {
            for (int x = Math.Max(world.WorldBeginX, beginX - WorldGapCheck.gapCheckBacktrack); x < endX - WorldGapCheck.gapCheckBacktrack; )
            {
                int dx = WorldGapCheck.FindGap(world, x, difficulty, top);
                Assert.True(dx > 0, $"no crossable gap from column {x} at difficulty {difficulty}");
                x += dx;
            }
        }

        [Fact]
        public void BuiltSlicesHaveCrossableGapsAboveAndAnEscapeBelowThePath()
        {
            var physics = new PhysicsSimulator(new Vector2(0, -900));
            foreach (int difficulty in new[] { 0, 3, 6, 8, 15 })
            {
                var world = NewWorld(physics, difficulty);
                for (int i = 0; i < 4; i++)
                {
                    // The section as SetupRandomSection lays it out and fixes its gaps...
                    int begin = world.WorldEndX - ContinuousWorld.sliceWidthTiles, end = world.WorldEndX;
                    BuildWorldSection.ClearSection(world, begin, end);
                    BuildWorldSection.RandomWithPath(world, begin, end, difficulty);
                    WorldGapCheck.FixGapCrossability(world, begin, end, difficulty);
                    AssertCrossable(world, begin, end, difficulty, true);

                    // ...and a whole recycled slice, whose path below escapes at the lower difficulty.
                    ShiftAfter(world, physics, 10);
                    AssertCrossable(world, world.WorldEndX - ContinuousWorld.sliceWidthTiles, world.WorldEndX, DifficultyInfo.LowerSectionDifficulty, false);
                }
                world.ClearPhysics(physics);
            }
        }

        [Fact]
        public void DifficultyRisesOnFastProgressAndFallsOnLingering()
        {
            var physics = new PhysicsSimulator(new Vector2(0, -900));
            var world = NewWorld(physics, 0);

            ShiftAfter(world, physics, 1);
            Assert.Equal(0, world.Difficulty);
            ShiftAfter(world, physics, 4);
            Assert.Equal(1, world.Difficulty);

            // A slow slice (over 8 s) forgets the first fast one.
            ShiftAfter(world, physics, 1);
            ShiftAfter(world, physics, 9);
            ShiftAfter(world, physics, 1);
            Assert.Equal(1, world.Difficulty);

            ShiftAfter(world, physics, 13);
            Assert.Equal(0, world.Difficulty);
            ShiftAfter(world, physics, 13);
            Assert.Equal(0, world.Difficulty);
        }

        [Fact]
        public void AnArmGrabsTheTileItHitsOnItsSurfaceAndLetsGoOnRetract()
        {
            // No game, so no sounds (a game of another test may have left its own).
            Game1.throwSound = Game1.grabSound = Game1.releaseSound = null;
            var physics = new PhysicsSimulator(new Vector2(0, -900));
            var camera = new Camera();
            var hero = new Hero();
            hero.SetupPhysics(physics, Vector2.Zero);
            hero.body.IsStatic = true;
            var block = new WorldBlock();
            block.AddToPhysicsSimulator(physics);
            block.Position = new Vector2(40, 200);
            var arm = hero.rightArm;
            var grabs = new List<Vector2>();
            arm.GrabEvent += grabs.Add;

            void Step(int steps)
            {
                for (int i = 0; i < steps; i++)
                {
                    physics.Update(1 / 60f);
                    arm.Update(camera, physics, 1 / 60.0, 0);
                }
            }

            Step(40);
            Assert.True(arm.Retracted);
            arm.Throw(new Vector2(40, 200));
            for (int i = 0; i < 60 && !arm.IsGrabbing; i++)
                Step(1);
            Assert.Same(block, arm.GrabbedTile);
            Assert.Single(grabs);
            Assert.Equal(grabs[0], block.SnapGrabPosition(grabs[0]));
            Assert.InRange(grabs[0].Y, 200 - 56 - 0.01f, 200 - 56 + 0.01f);

            // Held: the tip stays where it grabbed, however long.
            Step(30);
            Assert.True(arm.IsGrabbing);

            // Retracting lets go, and being told again every step does not hold the arm back.
            arm.BeginRetract();
            Assert.False(arm.IsGrabbing);
            Assert.Null(arm.GrabbedTile);
            for (int i = 0; i < 60 && !arm.Retracted; i++)
            {
                arm.BeginRetract();
                Step(1);
            }
            Assert.True(arm.Retracted);
        }

        [Fact]
        public void GirderDebrisLeavesTheSimulatorWhenItFades()
        {
            var physics = new PhysicsSimulator(new Vector2(0, -900));
            var explosions = new ExplodingTiles(physics);

            explosions.AddExplosion(new Vector2(0, 100), new Vector2(0, 50), true);
            explosions.AddExplosion(new Vector2(112, 100), new Vector2(112, 50), false);
            Assert.Equal(GirderExplosion.Shapes.Count + BlockExplosion.Shapes.Count, physics.GeomList.Count);

            explosions.Update(1);
            Assert.NotEmpty(physics.GeomList);
            explosions.Update(2.5f);
            Assert.Empty(physics.GeomList);
        }
    }
}
