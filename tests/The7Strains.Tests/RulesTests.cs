/*
 * Checks the game rules in direct setups. Players and strains are placed by position, options are
 * set before Helpers.Play or between steps, and the private managers are read by field name. The
 * tests cover which contacts infect, how waves size themselves from the option caps, where a new
 * strain may be placed, how rocks are carried and thrown, and what the full version adds over the
 * trial. Guide's trial flag is static, so the one test that clears it sets it back in a finally
 * block.
 */
using System.Linq;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace The7Strains.Tests
{
    /// <summary>The rules the jobs rest on: infection, waves, puffs, rocks and the trial locks.</summary>
    public class RulesTests
    {
        [Fact]
        public void PuffsDoNotInfectStrainsDoAndTheInfectedPassItOnOrKill()
        {
            using var r = Helpers.Start();
            GameOptions options = new GameOptions();
            GameScreen game = r.Play(options, PlayerIndex.One, PlayerIndex.Two);
            PlayerGameAsset[] p = Helpers.Field<PlayerManager>(game, "playerManager").Players;
            // Player one must become vulnerable, within 400 frames, before anything can catch
            // them.
            Assert.True(r.StepUntil(g => p[0].IsVulnerable, 400));
            r.Press(Buttons.Start);
            r.Step();
            // Just after Start the first strain is still a puff. Thirty steps on top of player one
            // must leave it a puff and leave the player uninfected.
            StrainGameAsset puff = Helpers.Strains(game).First();
            r.Do(g => puff.Position = p[0].Position);
            r.Step(30);
            Assert.Equal(StrainState.Puff, puff.StrainState);
            Assert.Equal(0, Helpers.Field<int>(puff, "currentFrame"));     // a puff stays on its one frame
            Assert.Equal(PlayerState.NotInfected, p[0].PlayerState);

            r.Do(g => p[1].IsVulnerable = false);   // no roaming strain may catch player 2 first
            r.InfectByStrain(game, p[0]);
            Assert.Equal(PlayerState.NotInfected, p[1].PlayerState);
            // Once player two may be caught again, infected player one placed 15 units away passes
            // the infection on within 10 steps. The infected list keeps the order of catching.
            r.Do(g => { p[1].IsVulnerable = true; p[0].Position = p[1].Position + new Vector2(15, 0); });
            Assert.True(r.StepUntil(g => p[1].PlayerState == PlayerState.Infected, 10));
            Assert.Equal(new[] { p[0], p[1] }, options.InfectedPlayers);

            // Infected = Death: a caught player dies and drops its rocks instead.
            options.InfectedOption = OnInfected.Death;
            // Player two is cured and handed a rock so the drop can be checked. The new option was
            // written to the same options object the game was built with.
            r.Do(g => { p[1].PlayerState = PlayerState.NotInfected; p[1].Rocks.Add(Helpers.Field<TerrainManager>(game, "terrainManager").Rocks[0]); });
            r.Do(g => p[0].Position = p[1].Position + new Vector2(15, 0));
            // Caught under Death, player two dies within 10 steps with its rocks dropped, and the
            // next step ends the round.
            Assert.True(r.StepUntil(g => !p[1].IsAlive, 10));
            Assert.Empty(p[1].Rocks);
            r.Step();
            Assert.Equal(GameState.RoundOver, Helpers.Field<GameState>(game, "gameState"));
        }

        [Fact]
        public void WavesFillTheUnlockedLevelsTowardTheirCaps()
        {
            using var r = Helpers.Start();
            GameOptions options = new GameOptions();
            options.MountainsOption = 0;                 // an open board, so that every strain finds a place
            options.TreesOption = 0;
            GameScreen game = r.Play(options, PlayerIndex.One);
            StrainManager strains = Helpers.Field<StrainManager>(game, "strainManager");
            PlayerGameAsset player = Helpers.Field<PlayerManager>(game, "playerManager").Players.Single();
            r.Press(Buttons.Start);
            // Default trial options on 9 tiles: caps 81, 0, 0, 9, 0, 9, 9; the first wave is a
            // quarter of their sum, all of level one.
            Assert.Equal(new[] { 27, 0, 0, 0, 0, 0, 0 }, strains.NumberOfStrains);
            // The caps 81 + 9 + 9 + 9 sum to 108, a quarter of which is the 27 asserted above. The
            // loop then runs 960 steps, or 15.36 s, just over one wave interval.
            for (int frame = 0; frame < 960; frame++)  // a wave each 15 s of 16 ms frames
            {
                r.Do(g => player.IsVulnerable = false);  // so that the round lasts
                r.Step();
            }
            // The one wave in that time adds 4 more level-one strains, and StrainCount matches the
            // per-level counts.
            Assert.Equal(new[] { 31, 0, 0, 0, 0, 0, 0 }, strains.NumberOfStrains);
            Assert.Equal(31, strains.StrainCount);

            // A strain asked for at a taken spot is placed a little aside.
            GameBoard board = Helpers.Field<GameBoard>(game, "gameBoard");
            // The middle of the board is marked taken by a temporary dead zone of radius 1.
            // StrainFactory asked for that spot must still return a strain.
            Vector2 spot = new Vector2(board.Width / 2, board.Height / 2);
            r.Do(g => board.UpdateTempDeadZones(new[] { new DeadZone { Origin = spot, Radius = 1 } }));
            r.Do(g => Assert.NotNull(strains.StrainFactory(StrainLevel.One, 1, spot)));

            // On a board with no room left a new strain is dropped and leaves no collider behind.
            PhysicsSimulator physics = Helpers.Field<PhysicsSimulator>(game, "physicsSimulator");
            // Colliders are counted as enabled geoms tagged with a strain, before and after the
            // failed request.
            int colliders = physics.GeomList.Count(x => x.CollisionEnabled && x.Tag is StrainGameAsset);
            // A dead zone at the origin with radius width + height covers the whole board.
            // StrainFactory asked with no spot therefore finds nowhere and returns null.
            r.Do(g => board.AddDeadZone(new DeadZone { Origin = Vector2.Zero, Radius = board.Width + board.Height }));
            r.Do(g => Assert.Null(strains.StrainFactory(StrainLevel.One, 1, null)));
            Assert.Equal(colliders, physics.GeomList.Count(x => x.CollisionEnabled && x.Tag is StrainGameAsset));
        }

        [Fact]
        public void CapsOverTheGameLimitShareTheExcess()
        {
            // No game runs here: the WaveManager is built with null collaborators, and only its
            // computed caps are read.
            GameOptions options = new GameOptions();
            options.GameBoardSizeOption = 2;             // 25 tiles
            options.StrainLevelOne = GameQuantity.Tons;  // 225
            options.StrainLevelFour = GameQuantity.Tons; // 225
            options.StrainLevelSix = GameQuantity.None;
            options.StrainLevelSeven = GameQuantity.None;
            WaveManager waves = new WaveManager(null, null, options);
            // The two 225 caps total 450, which is over the limit. They come out at 115 each, and
            // together they make up the 230 limit exactly.
            Assert.Equal(new[] { 115, 0, 0, 115, 0, 0, 0 }, Helpers.Field<int[]>(waves, "maxNumberOfStrains"));
            Assert.Equal(230, Helpers.Field<int>(waves, "sumOfAllStrainsLimit"));
        }

        [Fact]
        public void RocksFillTheInventoryToItsCapacityAndAThrowSquashesAStrain()
        {
            using var r = Helpers.Start();
            GameOptions options = new GameOptions();
            options.RockCapacityOption = 0;              // one rock
            options.MountainsOption = 0;                 // nothing on the board to stop the throw
            options.TreesOption = 0;
            GameScreen game = r.Play(options, PlayerIndex.One);
            PlayerGameAsset p = Helpers.Field<PlayerManager>(game, "playerManager").Players.Single();
            RockGameAsset[] rocks = Helpers.Field<TerrainManager>(game, "terrainManager").Rocks.Take(2).ToArray();
            r.Press(Buttons.Start);
            // Each rock is set 12 units below the player and given two steps. With room for only
            // one, the second stays on the board, still visible.
            r.Do(g => rocks[0].PhysicalObject.Body.Position = p.Position + new Vector2(0, 12));
            r.Step(2);
            r.Do(g => rocks[1].PhysicalObject.Body.Position = p.Position + new Vector2(0, 12));
            r.Step(2);
            Assert.Same(rocks[0], Assert.Single(p.Rocks));
            Assert.False(rocks[1].IsHidden);

            // The thrower is held out of reach: an infected thrower only frightens strains.
            Assert.True(r.StepUntil(g => { p.IsVulnerable = false; return Helpers.Strains(game).Any(s => s.StrainState == StrainState.Alive); }, 400));
            StrainGameAsset strain = Helpers.Strains(game).First(s => s.StrainState == StrainState.Alive);
            r.Do(g =>
            {
                p.Body.Rotation = MathHelper.PiOver2;    // facing right
                // The strain is placed 50 units ahead and 3 off the line, and the held trigger
                // throws the one carried rock toward it.
                strain.Position = p.Position + new Vector2(50, -3);
                VirtualPad.SetTriggers(1, 0);
            });
            // Within 30 steps the strain must leave the Alive state. It must be Dieing, and the
            // thrower gains its PointsForKill and one squash.
            Assert.True(r.StepUntil(g => { p.IsVulnerable = false; return strain.StrainState != StrainState.Alive; }, 30));
            r.Do(g => VirtualPad.SetTriggers(0, 0));
            Assert.Equal(StrainState.Dieing, strain.StrainState);
            Assert.Equal(strain.PointsForKill, p.StatsScore);
            Assert.Equal(1, p.StatsNumberOfStrainsSquashed);
        }

        [Fact]
        public void TheFullVersionUnlocksWhatTheTrialLocks()
        {
            using var r = Helpers.Start();
            GameOptions o = r.ToLobbyWithPlayer();
            // Clears the trial flag for this test only. The finally block restores it so later
            // tests still run as the trial.
            r.Do(g => Guide.SetTrialMode(false));
            try
            {
                PlayersMenuScreen lobby = (PlayersMenuScreen)r.Top();
                // Pad two joins as a guest through its own frames. Each B goes to whichever screen
                // is on top at that moment, which is the sign-in box.
                r.Do(g => lobby.HandleInput(Helpers.PadPress(PlayerIndex.Two, Buttons.A)));
                r.Do(g => ((Screen)r.Top()).HandleInput(Helpers.PadPress(PlayerIndex.Two, Buttons.B)));
                r.WaitFor<PlayersMenuScreen>();
                // Outside the trial, pad three's A opens the sign-in box instead of being refused,
                // and its B adds a third player.
                r.Do(g => lobby.HandleInput(Helpers.PadPress(PlayerIndex.Three, Buttons.A)));
                Assert.IsType<MessageBoxScreen>(r.Top());   // a third player may join
                r.Do(g => ((Screen)r.Top()).HandleInput(Helpers.PadPress(PlayerIndex.Three, Buttons.B)));
                Assert.Equal(3, o.Players.Count);

                r.WaitFor<PlayersMenuScreen>();
                r.Press(Buttons.Start);
                r.WaitFor<SimplePlayMenuScreen>();
                r.Press(Buttons.Y);
                r.WaitFor<AdvancePlayMenuScreen>();
                // Two Downs from the top of the advanced menu reach the strain settings. Y twice
                // brings levels two and five to Few, where the trial kept them at None.
                r.Press(Buttons.DPadDown);
                r.Press(Buttons.DPadDown);
                r.Press(Buttons.A);
                r.WaitFor<StrainSettingsFirstScreen>();
                r.Press(Buttons.Y);
                r.Press(Buttons.Y);
                Assert.Equal(GameQuantity.Few, o.StrainLevelTwo);
                Assert.Equal(GameQuantity.Few, o.StrainLevelFive);
            }
            finally
            {
                r.Do(g => Guide.SetTrialMode(true));
            }
        }
    }
}
