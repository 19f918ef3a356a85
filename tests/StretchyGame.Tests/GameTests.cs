/*
 * Drives a fresh Game1 through the Play helpers and checks each gameplay job from the first frame.
 * Each test opens its own runner with `using`, so the game is disposed when the test ends. Input
 * is real mouse and key events sent with xdotool, followed by frame steps. State is read from the
 * game's private fields by reflection, and `StepUntil` results are asserted, so each wait fails
 * the test if its condition is not met within the given frame count.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Obbenix.Geometry;
using OverlayDrawing;
using Xunit;
using static StretchyGame.Tests.Play;

namespace StretchyGame.Tests
{
    /// <summary>
    /// Each job from the start. The opening room fills columns 0-11: a wall in column 0, the floor
    /// in row 0, blocks at (5,3), (6,3) and (8-10,4); the hero stands on the floor at x 0.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Clicks just off block (6,3), offset by (0,-40) from its centre, so the right arm flies
        /// to that block and grabs it.
        /// </summary>
        [Fact]
        public void AClickThrowsAnArmThatGrabsReelsSwingsAndLetsGo()
        {
            using var r = Start();
            var hero = Hero(r.Game);
            var world = World(r.Game);
            Vector2 start = hero.Position;

            Click(r, world.TileCenter(6, 3) + new Vector2(0, -40));
            Assert.True(r.StepUntil(g => hero.rightArm.IsGrabbing, 60));
            Assert.Equal(new Point(6, 3), new Point(hero.rightArm.GrabbedTile.X, hero.rightArm.GrabbedTile.Y));
            // Reeling in must raise the hero more than 20 units above where he started.
            Assert.True(r.StepUntil(g => hero.Position.Y > start.Y + 20, 60));
            // Records X once he hangs, so the swing is measured from the held point rather than
            // from the start.
            float heldX = hero.Position.X;
            Assert.True(r.StepUntil(g => !hero.rightArm.IsGrabbing, 130));
            Assert.True(hero.Position.X > heldX + 20);
            Assert.True(r.StepUntil(g => hero.rightArm.Retracted, 60));

            // With the right arm back, a second click throws the left arm instead, and the right
            // one stays retracted.
            Click(r, world.TileCenter(5, 3));
            Assert.True(r.StepUntil(g => !hero.leftArm.Retracted, 10));
            Assert.True(hero.rightArm.Retracted);
        }

        [Fact]
        public void TheWorldIsRecycledAheadHarderWhenFastAndRebased()
        {
            using var r = Start();
            var world = World(r.Game);
            // At the start PreventAI holds, column 0 is solid in rows 0 to 6, and both opening
            // blocks are present.
            Assert.True(world.PreventAI);
            Assert.True(Enumerable.Range(0, 7).All(y => world.GetTile(0, y)));
            Assert.True(world.GetTile(5, 3) && world.GetTile(6, 3));

            int shifts = 0;
            // Keeps shifting until at least two shifts have happened and a rebase has pushed
            // WorldBeginX below zero.
            while (world.WorldBeginX >= 0 || shifts < 2)
            {
                // Past the third slice's right edge, where the world recycles its first slice.
                int begin = world.WorldBeginX;
                // The focus point sits two and a half slices past the slice that holds
                // WorldBeginX. The hero is then moved 100 units beyond it.
                float edge = (begin / ContinuousWorld.sliceWidthTiles + 2.5f) * ContinuousWorld.sliceWidth;
                Shift(r, new Vector2(edge + 100 - Hero(r.Game).Position.X, 0));
                r.Step();
                // Each step either advances the world by one 12-column slice or rebases it to a
                // lower begin.
                Assert.True(world.WorldBeginX == begin + 12 || world.WorldBeginX < begin);
                // Two shifts within five seconds each raise the difficulty; the second recycles
                // the opening room.
                if (++shifts == 1)
                    Assert.True(world.PreventAI);
                // After the second fast shift the difficulty is 1 and PreventAI is off, so the
                // cannon may act.
                if (shifts == 2)
                    Assert.True(world.Difficulty == 1 && !world.PreventAI);
                // Bounds the loop so a world that never rebases fails instead of hanging.
                Assert.True(shifts < 8);
            }
            // The rebase has pulled the hero back toward the origin.
            Assert.True(Hero(r.Game).Position.X < 2 * 1344);
            // The fourth slice from the new begin, columns +36 to +47, must hold at least one tile
            // in rows 0 to 6.
            Assert.True(Enumerable.Range(world.WorldBeginX + 36, 12).Any(x => Enumerable.Range(0, 7).Any(y => world.GetTile(x, y))));
        }

        [Fact]
        public void TheCannonBurnsTheTileUnderTheCursorAndTheArmOnItLetsGo()
        {
            using var r = Start();
            var hero = Hero(r.Game);
            var world = World(r.Game);
            Key(r, "b");
            // Pressing B spawns the cannon, whose start X is kept to check that it moves on after
            // the explosion.
            var cannon = BadGuy(r.Game);
            Assert.NotNull(cannon);
            float cannonX = cannon.Position.X;

            Click(r, world.TileCenter(6, 3) + new Vector2(0, -40));
            Assert.True(r.StepUntil(g => hero.rightArm.IsGrabbing, 60));
            // The cursor is placed on the grabbed tile, so the beam fired with Return targets the
            // block the arm holds.
            MoveTo(r, world.TileCenter(6, 3));
            Key(r, "Return");
            var laser = F<BadGuyLaser>(cannon, "laser");
            Assert.True(r.StepUntil(g => laser.BeamHitTarget, 60));
            // The beam's last hit point must lie inside that tile's bounding box.
            Assert.True(world.GetAABBFor(6, 3).Contains(laser.LastPointOnTarget));
            // The arm keeps holding while the beam burns.
            Assert.True(hero.rightArm.IsGrabbing);

            Assert.True(r.StepUntil(g => !world.GetTile(6, 3), 90));
            // Burning the tile starts exactly one explosion and releases the arm. The cannon then
            // moves more than 100 units ahead.
            Assert.Equal(1, Explosions(r.Game));
            Assert.False(hero.rightArm.IsGrabbing);
            Assert.True(cannon.Position.X > cannonX + 100);
        }

        [Fact]
        public void TheCannonAimsUnderTheLastGrabWhenTheHeroHangsBelowThePath()
        {
            using var r = Start();
            var hero = Hero(r.Game);
            var world = World(r.Game);
            // Builds a second cannon through `r.Get`, without B, sharing the game's world, hero
            // and explosions.
            var cannon = r.Get(g => new BadGuy(world, hero, F<ExplodingTiles>(g, "explodingBlocks"), g.Content));
            var targets = F<List<Point>>(cannon, "viableTargets");
            // LastGrab and UpdateTargets are not public, so they are set and called through
            // reflection.
            var lastGrab = typeof(Hero).GetProperty("LastGrab");
            var updateTargets = typeof(BadGuy).GetMethod("UpdateTargets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            // Below the path (the floor row of column 2): only that column, below the path.
            lastGrab.SetValue(hero, new Point(2, 0));
            updateTargets.Invoke(cannon, null);
            // A grab on the floor row yields exactly one target, that same tile.
            Assert.Equal(new[] { new Point(2, 0) }, targets);

            // Hanging from a block above the path: the tiles nearest the path in the seven columns
            // around the hero, three of them behind him, above and below.
            lastGrab.SetValue(hero, new Point(6, 3));
            updateTargets.Invoke(cannon, null);
            // The hero's column anchors the window of seven columns the targets must fall in.
            int column = world.ColumnAt(hero.Position.X);
            Assert.Contains(new Point(5, 3), targets);
            Assert.Contains(new Point(6, 3), targets);
            Assert.Contains(new Point(column, 0), targets);
            Assert.All(targets, t => Assert.InRange(t.X, column - 3, column + 3));
        }

        [Fact]
        public void CloudsAndCameraFollowTheHero()
        {
            using var r = Start();
            var hero = Hero(r.Game);
            var clouds = F<CloudLayer[]>(r.Game, "cloudLayers");
            // `ToArray` snapshots the circles, so the later comparison is not made against the
            // same array.
            var before = F<Vector2[]>(clouds[2], "circlePositions").ToArray();

            // Circles are kept in each layer's parallax space: the view's centre there is the
            // camera's X times the layer's parallax, and the circles must span the view's width.
            bool Covered(Game1 g) => clouds.All(c =>
            {
                var circles = F<Vector2[]>(c, "circlePositions");
                float centre = g.Camera.WorldTarget.X * F<float>(c, "paralax");
                // Covered when the first circle lies more than 640 left of the view centre and
                // circle 28 lies more than 640 right of it.
                return circles[0].X < centre - 640 && circles[28].X > centre + 640;
            });
            // Further than any row of circles reaches (28 gaps of at most 180, at the slowest parallax).
            Shift(r, new Vector2(13000, 0));
            r.Step();
            // One frame after the jump the clouds do not yet reach. Within 200 frames they catch
            // up.
            Assert.False(Covered(r.Game));
            Assert.True(r.StepUntil(Covered, 200));
            // The camera follows the hero's X only, with Y held at 0.
            Assert.Equal(new Vector2(hero.Position.X, 0), r.Game.Camera.WorldTarget);
            Assert.True(F<Vector2[]>(clouds[2], "circlePositions")[0].X > before[0].X);
        }

        [Fact]
        public void FallingEndsTheRunAndAClickStartsAnother()
        {
            using var r = Start();
            var hero = Hero(r.Game);
            // Dropping the hero 600 units ends the run within 10 frames.
            Shift(r, new Vector2(0, -600));
            Assert.True(r.StepUntil(g => F<bool>(g, "gameOver"), 10));
            // One more frame draws the game-over texts that are read next.
            r.Step();
            Assert.Contains("Game Over", Texts(r.Game));
            Assert.Contains("You made it 0m before plummeting to your death.", Texts(r.Game));
            // The throw sound is cleared during game over and comes back on restart.
            Assert.Null(Game1.throwSound);

            Assert.True(r.StepUntil(g => Texts(g).Contains("Click to continue..."), 70));
            Assert.True(r.StepUntil(g => MediaPlayer.State == MediaState.Stopped, 5));

            // The hero's bodies go after ten seconds; a rebase after that leaves him be, and B
            // brings no cannon until the next run.
            r.Do(g => Set(g, "gameOverTimer", 10.5f));
            r.Step();
            Assert.Null(Hero(r.Game));
            // R triggers a rebase and B tries to bring a cannon. Neither may recreate the hero or
            // a cannon.
            Key(r, "r");
            Key(r, "b");
            Assert.Null(BadGuy(r.Game));

            // Clicking anywhere starts a new run with a hero, working B, sound and playing music.
            Click(r, r.Game.Camera.WorldTarget);
            Assert.False(F<bool>(r.Game, "gameOver"));
            Assert.NotNull(Hero(r.Game));
            Key(r, "b");
            Assert.NotNull(BadGuy(r.Game));
            Assert.NotNull(Game1.throwSound);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        }

        /// <summary>
        /// Distances count from x 672, past the opening room, so the grabs are on blocks put there.
        /// </summary>
        [Fact]
        public void GrabsShowTheDistanceAndTheSessionRecord()
        {
            using var r = Start();
            var world = World(r.Game);

            // Clears columns column-2 to column in rows 1 to 5 and places a single block at
            // (column,3). The hero goes to (-60,-150) from that block's centre and grabs it. The
            // extra step lets the distance text be drawn before bestDistance is read.
            double Grab(int column)
            {
                var hero = Hero(r.Game);
                r.Do(g =>
                {
                    for (int y = 1; y < 6; y++)
                        for (int x = column - 2; x <= column; x++)
                            world.ClearTile(x, y);
                    world.SetTile(column, 3);
                });
                Shift(r, world.TileCenter(column, 3) + new Vector2(-60, -150) - hero.Position);
                Click(r, world.TileCenter(column, 3) + new Vector2(0, -50));
                Assert.True(r.StepUntil(g => hero.rightArm.IsGrabbing, 60));
                r.Step();
                return F<double>(r.Game, "bestDistance");
            }

            double first = Grab(14);
            Assert.InRange(first, 1, 500);
            // The shown distance is bestDistance times 0.03 with no decimals, so 300 shows as
            // "9m".
            Assert.Contains((0.03 * first).ToString("F0") + "m", Texts(r.Game));
            Assert.DoesNotContain("New Record!", Texts(r.Game));

            Shift(r, new Vector2(0, -800));
            // Waits until more than 1.1 s of game over have passed before clicking to restart.
            Assert.True(r.StepUntil(g => F<float>(g, "gameOverTimer") > 1.1f, 80));
            Click(r, r.Game.Camera.WorldTarget);
            // The new run's hero is read fresh, since the old one was replaced.
            Assert.True(r.StepUntil(g => Hero(g).rightArm.Retracted, 60));

            // Column 16 lies further out than 14, so the second grab beats the first.
            double second = Grab(16);
            Assert.True(second > first);
            Assert.Contains("New Record!", Texts(r.Game));
            Shift(r, new Vector2(0, -800));
            Assert.True(r.StepUntil(g => F<bool>(g, "gameOver"), 10));
            r.Step();
            // The new game-over text quotes the previous best, converted the same way.
            Assert.Contains("You beat your previous record of " + (0.03 * first).ToString("F0") + "m!", Texts(r.Game));
        }

        [Fact]
        public void MusicEditorDraggingAndDebugKeys()
        {
            using var r = Start();
            var hero = Hero(r.Game);
            var world = World(r.Game);

            Key(r, "m");
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            Key(r, "m");
            Assert.Equal(MediaState.Playing, MediaPlayer.State);

            // A middle click on an empty cell places a plain block. After Space, the same click
            // places a girder, and a second click on it clears it.
            Click(r, world.TileCenter(2, 2), 2);
            Assert.True(world.GetTile(2, 2) && !world.IsGirderAt(2, 2));
            Key(r, "space");
            Click(r, world.TileCenter(3, 2), 2);
            Assert.True(world.IsGirderAt(3, 2));
            Click(r, world.TileCenter(3, 2), 2);
            Assert.False(world.GetTile(3, 2));
            MoveTo(r, world.TileCenter(2, 2));
            // Holding Shift while middle-clicking the block destroys it with one explosion instead
            // of just removing it.
            X("keydown shift");
            Click(r, world.TileCenter(2, 2), 2);
            X("keyup shift");
            Assert.False(world.GetTile(2, 2));
            Assert.Equal(1, Explosions(r.Game));

            float y = hero.Position.Y;
            MoveTo(r, hero.Position);
            // Drags the hero with the right button. Moving the mouse 200 pixels up lifts him more
            // than 60 world units.
            X("mousedown 3");
            r.Step(3);
            X("mousemove_relative -- 0 -200");
            Assert.True(r.StepUntil(g => hero.Position.Y > y + 60, 60));
            X("mouseup 3");
            r.Step(2);

            // Each debug key flips its draw flag.
            foreach (var (key, field) in new[] { ("w", "drawWorldOverlay"), ("p", "drawPhysicsOverlay"), ("g", "drawGame"), ("t", "drawTitleSafe"), ("a", "drawAIInfo") })
            {
                bool before = F<bool>(r.Game, field);
                Key(r, key);
                Assert.NotEqual(before, F<bool>(r.Game, field));
            }
            Assert.True(F<Overlay>(r.Game, "overlay").foregroundLines.count > 0);
            // While F8 is held the overlay keeps no foreground lines.
            X("keydown F8");
            r.Step(3);
            Assert.Equal(0, F<Overlay>(r.Game, "overlay").foregroundLines.count);
            X("keyup F8");

            Key(r, "z");
            // Z sets zoom 0.2, Page Up raises the difficulty to 1, and Page Down brings it back to
            // 0. B toggles the cannon on, then off.
            Assert.Equal(0.2f, r.Game.Camera.Zoom);
            Key(r, "Prior");
            Assert.Equal(1, world.Difficulty);
            Key(r, "Next");
            Assert.Equal(0, world.Difficulty);
            Key(r, "b");
            Assert.NotNull(BadGuy(r.Game));
            Key(r, "b");
            Assert.Null(BadGuy(r.Game));
        }
    }
}
