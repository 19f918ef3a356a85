/*
 * Plays through real rounds. Each test reaches a game screen, either by the menus or by
 * Helpers.Play, and moves players, rocks and strains by writing their positions inside Do between
 * steps. It then reads the game's private state by field name to check movement, aiming, throwing,
 * infection, round scoring, the pause menu, the camera, the HUD arrows and the music. The virtual
 * pad holds sticks, buttons and triggers across several steps until the test sets them back. Step
 * counts stand for time, so changes to speeds, timers or frame lengths shift these limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace The7Strains.Tests
{
    /// <summary>The jobs of play: the game itself, rounds, pause, HUD, camera and sound.</summary>
    public class PlayTests
    {
        [Fact]
        public void PlayMoveAimPickUpThrowAndGetCaught()
        {
            using var r = Helpers.Start();
            GameScreen game = r.ToGame();
            PlayerGameAsset p = Helpers.Field<PlayerManager>(game, "playerManager").Players.Single();
            r.Press(Buttons.Start);
            r.Step();                                      // the first wave joins the board
            Assert.Equal(GameState.GameInSession, Helpers.Field<GameState>(game, "gameState"));
            Assert.NotEmpty(Helpers.Strains(game));

            // The spawn needs only 9.5 units clear: the walk and the throw start where no tree,
            // mountain, rock or strain stands in the way to the left.
            GameBoard board = Helpers.Field<GameBoard>(game, "gameBoard");
            // Mountains and trees block through their dead zones, so both sets of circles are
            // gathered into one array for the clear-spot test.
            TerrainManager terrain = Helpers.Field<TerrainManager>(game, "terrainManager");
            DeadZone[] blocks = Helpers.Field<List<MountainGameAsset>>(terrain, "mountains").Select(m => m.DeadZone)
                .Concat(Helpers.Field<List<TreeGameAsset>>(terrain, "trees").Select(t => t.DeadZone)).ToArray();
            // A spot is clear when the point 50 units to its left is more than 60 beyond each
            // block's radius and more than 80 from each rock's body, and the spot itself is more
            // than 100 from every strain.
            bool Clear(Vector2 at)
            {
                Vector2 path = at - new Vector2(50, 0);   // the middle of the walk and the throw
                return blocks.All(z => Vector2.Distance(z.Origin, path) > z.Radius + 60) &&
                       terrain.Rocks.All(k => Vector2.Distance(k.PhysicalObject.Body.Position, path) > 80) &&
                       Helpers.Strains(game).All(x => Vector2.Distance(x.Position, at) > 100);
            }
            // Scans the board on a 20-unit grid, column by column, and takes the first clear spot
            // more than 150 in from the left edge and more than 100 from the top, right and bottom
            // edges.
            r.Do(g => p.Position = Enumerable.Range(0, board.Width / 20).SelectMany(x => Enumerable.Range(0, board.Height / 20)
                    .Select(y => new Vector2(x * 20, y * 20)))
                .First(at => at.X > 150 && at.Y > 100 && at.X < board.Width - 100 && at.Y < board.Height - 100 && Clear(at)));
            Vector2 start = p.Position;
            // A full left stick held for 20 steps must carry the player more than 40 units left
            // and turn the body past a rotation of -1.2.
            r.Do(g => VirtualPad.SetThumbSticks(new Vector2(-1, 0), Vector2.Zero));
            r.Step(20);
            Assert.True(p.Position.X < start.X - 40);
            Assert.True(p.Body.Rotation < -1.2f);         // turned to face left
            // Holding A for two steps must show the straight crosshair with the body's velocity at
            // zero.
            r.Do(g => VirtualPad.SetButtons(Buttons.A, true));
            r.Step(2);
            Assert.True(Helpers.Field<bool>(p, "isStraightCrosshairShowing"));
            Assert.Equal(Vector2.Zero, p.Body.LinearVelocity);
            r.Do(g => { VirtualPad.SetButtons(Buttons.A, false); VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero); });

            // A visible rock set 12 units below the player is picked up within two steps and
            // hidden while carried.
            RockGameAsset rock = Helpers.Field<TerrainManager>(game, "terrainManager").Rocks.First(x => !x.IsHidden);
            r.Do(g => rock.PhysicalObject.Body.Position = p.Position + new Vector2(0, 12));
            r.Step(2);
            Assert.Contains(rock, p.Rocks);
            Assert.True(rock.IsHidden);

            int held = p.Rocks.Count;
            RockGameAsset thrown = p.Rocks.First();
            // A trigger held for two steps throws one rock. The carried count drops by one, and
            // that rock is back in play, neither hidden nor safe.
            r.Do(g => VirtualPad.SetTriggers(0, 1));
            r.Step(2);
            r.Do(g => VirtualPad.SetTriggers(0, 0));
            Assert.Equal(held - 1, p.Rocks.Count);
            Assert.False(thrown.IsHidden || thrown.IsSafe);
            Assert.True(thrown.PhysicalObject.Body.LinearVelocity.X < -200);   // thrown the way the player faces
            Assert.Equal(1, p.StatsNumberOfThrows);

            // Being caught must start the player's rumble and add the player to the options'
            // infected list.
            r.InfectByStrain(game, p);
            Assert.True(p.IsRumbling);
            Assert.Contains(p, Helpers.Field<GameOptions>(game, "gameOptions").InfectedPlayers);
        }

        [Fact]
        public void RoundsResultsCumulativeStatsAndANewGame()
        {
            using var r = Helpers.Start();
            GameScreen game = r.ToGame();
            GameOptions options = Helpers.Field<GameOptions>(game, "gameOptions");
            PlayerGameAsset p = Helpers.Field<PlayerManager>(game, "playerManager").Players.Single();
            // Three rounds are played. Each begins at RoundStart with the matching round number,
            // Start begins play, and one infection ends the round.
            for (int round = 1; round <= 3; round++)
            {
                Assert.Equal(GameState.RoundStart, Helpers.Field<GameState>(game, "gameState"));
                Assert.Equal(round, options.CurrentRound);
                r.Press(Buttons.Start);
                r.InfectByStrain(game, p);
                r.Step();
                Assert.Equal(GameState.RoundOver, Helpers.Field<GameState>(game, "gameState"));
                // Each finished round adds one score entry, so after round 2 there are 2.
                Assert.Equal(round, options.PlayerStats.Single().StatsScore.Count);
                if (round == 1)
                {
                    // A squashed strain ends its dying in the very frame that Start begins the next
                    // round: it is let go once, so no level's count drops below zero.
                    StrainGameAsset squashed = Helpers.Strains(game).First(s => s.StrainState == StrainState.Alive);
                    r.Do(g => squashed.MorphToStrainDeath(squashed.StrainLevel));
                    // Waits until one more 16 ms step would carry the dying timer past 50 *
                    // (numberOfFrames + 1). The dying then ends in the step run by the next Start
                    // press.
                    Assert.True(r.StepUntil(g => Helpers.Field<int>(squashed, "strainStateTimer") + 16 > 50 * (Helpers.Field<int>(squashed, "numberOfFrames") + 1), 60));
                }
                // Start leaves the results for the next round. After round 1 all seven strain
                // counts must be exactly zero, and in rounds 1 and 2 the player is back to
                // uninfected.
                r.Press(Buttons.Start);
                if (round == 1)
                    Assert.Equal(new int[7], Helpers.Field<StrainManager>(game, "strainManager").NumberOfStrains);
                if (round < 3)
                    Assert.Equal(PlayerState.NotInfected, p.PlayerState);
            }
            // After the third round the game is over with three infection-order entries. Start
            // then builds a new game screen that reuses the same options object, with the round
            // counter back to 1.
            Assert.Equal(GameState.GameOver, Helpers.Field<GameState>(game, "gameState"));
            Assert.Equal(3, options.PlayerStats.Single().StatsInfectedOrder.Count);
            r.Press(Buttons.Start);
            GameScreen next = r.WaitFor<GameScreen>();
            Assert.NotSame(game, next);
            Assert.Same(options, Helpers.Field<GameOptions>(next, "gameOptions"));
            Assert.Equal(1, options.CurrentRound);
        }

        [Fact]
        public void PauseMenuBackToQuitAndTheDisconnectedPad()
        {
            using var r = Helpers.Start();
            GameScreen game = r.ToGame();
            // Start begins the round. Back then asks whether to leave, and B on that question
            // returns to the game.
            r.Press(Buttons.Start);
            r.Press(Buttons.Back);
            Assert.Equal("Leaving?", Helpers.Field<string>(r.WaitFor<MessageBoxScreen>(), "title"));
            r.Press(Buttons.B);
            r.WaitFor<GameScreen>();

            // A frame that marks pad one as connected before, but has a default current state,
            // reads as an unplugged pad and brings up the disconnect box. A on it gives the pause
            // menu, whose first entry resumes.
            InputState unplugged = new InputState();
            unplugged.GamePadWasConnected[0] = true;
            r.Do(g => game.HandleInput(unplugged));
            Assert.Equal("Controller Disconnected", Helpers.Field<string>(r.WaitFor<MessageBoxScreen>(), "title"));
            r.Press(Buttons.A);
            r.WaitFor<PauseMenuScreen>();
            r.Press(Buttons.A);                      // Resume
            r.WaitFor<GameScreen>();

            // Below Resume the pause menu offers How to Play, Controller and a last entry whose
            // confirmation leaves the game. Each is reached with one more Down because the
            // selection is kept on return.
            r.Press(Buttons.Start);
            r.WaitFor<PauseMenuScreen>();
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            r.WaitFor<HowToPlayScreen>();
            r.Press(Buttons.B);
            r.WaitFor<PauseMenuScreen>();
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            r.WaitFor<ControllerScreen>();
            r.Press(Buttons.B);
            r.WaitFor<PauseMenuScreen>();
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            r.WaitFor<MessageBoxScreen>();
            r.Press(Buttons.A);
            // Leaving the game returns to quick setup, with the home board still at the bottom of
            // the stack.
            r.WaitFor<SimplePlayMenuScreen>();
            Assert.IsType<HomeScreen>(r.Screens().GetScreens()[0]);
        }

        [Fact]
        public void HudCameraMusicAndCues()
        {
            using var r = Helpers.Start();
            // Two players, on pads one and two, go straight into a game with default options.
            GameScreen game = r.Play(new GameOptions(), PlayerIndex.One, PlayerIndex.Two);
            PlayerGameAsset[] players = Helpers.Field<PlayerManager>(game, "playerManager").Players;
            Camera camera = Helpers.Field<Camera>(game, "camera");
            r.Press(Buttons.Start);
            // After Start the players are set 1350 units apart on one row, so their midpoint
            // starts at (775, 700). After 120 steps the camera must aim at their midpoint and be
            // within 5 units of it.
            r.Do(g => { players[0].Position = new Vector2(100, 700); players[1].Position = new Vector2(1450, 700); });
            r.Step(120);
            Assert.Equal((players[0].Position + players[1].Position) / 2, camera.Destination);
            Assert.True(Vector2.Distance(camera.Position, camera.Destination) < 5);
            // Both players are off screen: the HUD's arrows have turned toward them.
            Assert.All(Helpers.Field<System.Collections.Generic.List<float>>(Helpers.Field<HUD>(game, "hud"), "arrowRotations"), a => Assert.NotEqual(0f, a));

            AudioManager audio = r.Screens().AudioManager;
            // The audio manager's autoplay must reach PlaySong within 400 frames. By then the
            // music volume variable reads 100 and the autoplay cue has not been disposed.
            Assert.True(r.StepUntil(g => Helpers.Field<AutoPlayStep>(audio, "autoPlayStep") == AutoPlayStep.PlaySong, 400));
            Assert.Equal(100f, Helpers.Field<AudioEngine>(audio, "audioEngine").GetGlobalVariable("MusicTrackVolume"));
            Assert.False(Helpers.Field<Cue>(audio, "autoPlayCue").IsDisposed);
        }
    }
}
