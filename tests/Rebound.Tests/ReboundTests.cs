using System;
using System.Linq;
using System.Reflection;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Games.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Rebound;
using Xunit;

namespace Rebound.Tests
{
    /// <summary>
    /// The game from its start, driven through the virtual pad on PlayerIndex.One.
    /// </summary>
    public class ReboundTests
    {
        static GameRunner<Main> Start()
        {
            GameRunner<Main> r = new GameRunner<Main>(() => new Main());
            r.Step(2);
            return r;
        }

        static State StateOf(GameRunner<Main> r)
        {
            return r.Get(g => g.stateManager.State);
        }

        static void Press(GameRunner<Main> r, params Buttons[] buttons)
        {
            foreach (Buttons button in buttons)
                r.Press(button);
        }

        /// <summary>Title, main menu, then an item of it by its place.</summary>
        static void Choose(GameRunner<Main> r, int mainMenuItem)
        {
            Press(r, Buttons.Start);
            for (int i = 0; i < mainMenuItem; i++)
                Press(r, Buttons.DPadDown);
            Press(r, Buttons.A);
        }

        /// <summary>From the start to a fight on the first stage (the one the trial allows).</summary>
        static void Fight(GameRunner<Main> r)
        {
            Choose(r, 1);
            Press(r, Buttons.A);
            Assert.True(r.StepUntil(g => g.stateManager.State == State.FIGHTING, 10));
        }

        /// <summary>From the start to a round of the training level, past its messages.</summary>
        static void Train(GameRunner<Main> r, int level)
        {
            Choose(r, 0);
            for (int i = 0; i < level; i++)
                Press(r, Buttons.DPadDown);
            Press(r, Buttons.A);
            Assert.True(r.StepUntil(g => g.stateManager.State == State.TRAINING_MESSAGES, 10));
            while (StateOf(r) == State.TRAINING_MESSAGES)
                Press(r, Buttons.A);
            Assert.Equal(State.TRAINING, StateOf(r));
        }

        /// <summary>Moves the round's clock back, as if that many seconds had passed.</summary>
        static void ClockBack(GameRunner<Main> r, double seconds)
        {
            FieldInfo fightTime = typeof(StateManager).GetField("fightTime", BindingFlags.NonPublic | BindingFlags.Instance);
            r.Do(g => fightTime.SetValue(g.stateManager, ((DateTime)fightTime.GetValue(g.stateManager)).AddSeconds(-seconds)));
        }

        [Fact]
        public void TitleWaitsForStartThenShowsTheMainMenu()
        {
            using GameRunner<Main> r = Start();
            Assert.Equal(State.PRESS_START, StateOf(r));
            Press(r, Buttons.A);
            Assert.Equal(State.PRESS_START, StateOf(r));
            Press(r, Buttons.Start);
            Assert.Equal(State.MAIN_MENU, StateOf(r));
            Press(r, Buttons.B);
            Assert.Equal(State.PRESS_START, StateOf(r));
        }

        [Fact]
        public void ExitAsksAndNoKeepsTheGameYesCloses()
        {
            using GameRunner<Main> r = Start();
            Choose(r, 3);
            Assert.Equal(State.EXIT_MENU, StateOf(r));
            Press(r, Buttons.DPadDown, Buttons.A);
            Assert.Equal(State.MAIN_MENU, StateOf(r));
            Assert.False(r.Exited);
            Press(r, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A, Buttons.A);
            Assert.True(r.Exited);
        }

        [Fact]
        public void BuyingWithoutThePurchasePrivilegeShowsTheErrorBox()
        {
            using GameRunner<Main> r = Start();
            Choose(r, 2);
            Assert.Equal(State.ERROR, StateOf(r));
            Assert.Equal("INVALID PROFILE!", r.Get(g => g.stateManager.errorStr));
            Press(r, Buttons.A);
            Assert.Equal(State.MAIN_MENU, StateOf(r));
            Assert.True(Guide.IsTrialMode);
        }

        [Fact]
        public void TrialOffersOnlyTheFirstStage()
        {
            using GameRunner<Main> r = Start();
            Choose(r, 1);
            Assert.Equal(State.STAGE_MENU, StateOf(r));
            for (int stage = 1; stage < 4; stage++)
            {
                for (int i = 0; i < stage; i++)
                    Press(r, Buttons.DPadDown);
                Press(r, Buttons.A);
                Assert.Equal(State.ERROR, StateOf(r));
                Assert.Equal("NOT AVAILABLE IN TRIAL MODE", r.Get(g => g.stateManager.errorStr));
                Press(r, Buttons.B);
                Assert.Equal(State.STAGE_MENU, StateOf(r));
            }
            Press(r, Buttons.A);
            Assert.True(r.StepUntil(g => g.stateManager.State == State.FIGHTING, 10));
            Assert.Equal(0, r.Get(g => g.scenarioManager.ScenarioIndex));
        }

        [Fact]
        public void AnotherButtonWithAStillLoadsTheStageAndItsFighters()
        {
            using GameRunner<Main> r = Start();
            Choose(r, 1);
            Press(r, Buttons.A | Buttons.DPadDown);
            Assert.True(r.StepUntil(g => g.stateManager.State == State.FIGHTING, 10));
            Assert.Equal(2, r.Get(g => g.ragdolls.Length));
            Press(r, Buttons.Start, Buttons.DPadDown, Buttons.A);
            Assert.Equal(State.MAIN_MENU, StateOf(r));

            Choose(r, 0);
            Press(r, Buttons.A | Buttons.B);
            Assert.True(r.StepUntil(g => g.stateManager.State == State.TRAINING_MESSAGES, 10));
            Assert.Equal(-1, r.Get(g => g.scenarioManager.ScenarioIndex));
            while (StateOf(r) == State.TRAINING_MESSAGES)
                Press(r, Buttons.A);
            Assert.Equal(State.TRAINING, StateOf(r));
            Assert.Equal(1, r.Get(g => g.ragdolls.Length));
        }

        [Fact]
        public void FullGameFightsOnEveryStage()
        {
            Guide.SetTrialMode(false);
            try
            {
                using GameRunner<Main> r = Start();
                Choose(r, 1);
                for (int stage = 0; stage < 4; stage++)
                {
                    for (int i = 0; i < stage; i++)
                        Press(r, Buttons.DPadDown);
                    Press(r, Buttons.A);
                    Assert.True(r.StepUntil(g => g.stateManager.State == State.FIGHTING, 10));
                    Assert.Equal(stage, r.Get(g => g.scenarioManager.ScenarioIndex));
                    // Both fighters come down onto the stage and stay on it.
                    r.StepSeconds(3);
                    Assert.Equal(State.FIGHTING, StateOf(r));
                    Press(r, Buttons.Start, Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.A);
                    Assert.Equal(State.STAGE_MENU, StateOf(r));
                }
            }
            finally
            {
                Guide.SetTrialMode(true);
            }
        }

        [Fact]
        public void TrainingThrowsBallsEverySecondAndEndsAfterThreeMinutes()
        {
            using GameRunner<Main> r = Start();
            Train(r, 0);
            int geoms = r.Get(g => g.physicsSimulator.GeomList.Count);
            r.StepSeconds(2.1);
            Assert.Equal(geoms + 2, r.Get(g => g.physicsSimulator.GeomList.Count));

            // A ball pushed off the stage counts as a cleared object.
            r.Do(g => g.physicsSimulator.GeomList[geoms].Body.Position = new Vector2(0, 1500));
            r.Step(2);
            Assert.Equal(1, r.Get(g => g.scenarioManager.Items));

            ClockBack(r, 181);
            Assert.True(r.StepUntil(g => g.stateManager.State == State.AFTER_TRAINING_MENU, 3));
            // TRY AGAIN reloads the same level, CONTINUE TRAINING the next.
            Press(r, Buttons.DPadDown, Buttons.A);
            Assert.True(r.StepUntil(g => g.stateManager.State == State.TRAINING_MESSAGES, 10));
            Assert.Equal(0, r.Get(g => g.stateManager.training));
            Assert.Equal(-1, r.Get(g => g.scenarioManager.ScenarioIndex));
        }

        [Fact]
        public void TrainingEndsWhenTheTraineeFallsOff()
        {
            using GameRunner<Main> r = Start();
            Train(r, 1);
            r.Do(g => g.ragdolls[0].Position = new Vector2(0, 1500));
            Assert.True(r.StepUntil(g => g.stateManager.State == State.AFTER_TRAINING_MENU, 3));
            Press(r, Buttons.A);
            Assert.True(r.StepUntil(g => g.stateManager.State == State.TRAINING_MESSAGES, 10));
            Assert.Equal(2, r.Get(g => g.stateManager.training));
        }

        [Fact]
        public void AfterFinalTrainingTheCursorSkipsTheHiddenContinue()
        {
            using GameRunner<Main> r = Start();
            Train(r, 3);
            r.Do(g => g.ragdolls[0].Position = new Vector2(0, 1500));
            Assert.True(r.StepUntil(g => g.stateManager.State == State.AFTER_TRAINING_MENU, 3));
            Press(r, Buttons.DPadUp, Buttons.A);
            Assert.True(r.StepUntil(g => g.stateManager.State == State.TRAINING_MESSAGES, 10));
            Assert.Equal(3, r.Get(g => g.stateManager.training));
        }

        [Fact]
        public void AdvancedTrainingDropsInTheAgentAndCountsItWhenItFallsOff()
        {
            using GameRunner<Main> r = Start();
            Train(r, 2);
            Func<Main, Geom[]> agent = g => g.physicsSimulator.GeomList.Where(x => x.CollisionCategories == (CollisionCategory)(1 << 10)).ToArray();
            Assert.Equal(10, r.Get(g => agent(g).Length));
            Assert.True(r.Get(g => agent(g).All(x => x.Position.Y > 1000)));
            r.StepSeconds(1.1);
            float top = r.Get(g => agent(g).Min(x => x.Position.Y));
            Assert.True(r.Get(g => agent(g).All(x => x.Position.Y < 0)));
            // Thrown again while in play, it is not put back at the drop point: it falls on.
            r.StepSeconds(1);
            Assert.True(r.Get(g => agent(g).Min(x => x.Position.Y)) > top);

            r.Do(g => { foreach (Geom part in agent(g)) part.Body.Position += new Vector2(0, 2500); });
            r.Step(2);
            Assert.Equal(1, r.Get(g => g.scenarioManager.Items));
        }

        [Fact]
        public void FightMovesTheFightersAndEndsWhenOneFallsOff()
        {
            using GameRunner<Main> r = Start();
            Fight(r);
            Assert.Equal(2, r.Get(g => g.ragdolls.Length));
            // They drop in from above the stage; a move needs the feet on the ground.
            r.StepSeconds(3);
            float x = r.Get(g => g.ragdolls[0].Position.X);
            r.Do(g => VirtualPad.SetButtons(Buttons.DPadRight, true));
            r.StepSeconds(1);
            r.Do(g => VirtualPad.SetButtons(Buttons.DPadRight, false));
            Assert.True(r.Get(g => g.ragdolls[0].Position.X) > x + 20);

            r.Do(g => g.ragdolls[1].Position = new Vector2(0, 1500));
            Assert.True(r.StepUntil(g => g.stateManager.State == State.AFTER_FIGHTING_MENU, 3));
            Assert.Equal("PLAYER 1", r.Get(g => g.stateManager.winner));
            // REVENGE! loads the same stage again.
            Press(r, Buttons.A);
            Assert.True(r.StepUntil(g => g.stateManager.State == State.FIGHTING, 10));
            Assert.True(r.Get(g => g.ragdolls[1].Position.Y) < 1000);
        }

        [Fact]
        public void FightEndsWithNoWinnerWhenAllFall()
        {
            using GameRunner<Main> r = Start();
            Fight(r);
            r.Do(g => { g.ragdolls[0].Position = new Vector2(0, 1500); g.ragdolls[1].Position = new Vector2(0, 1500); });
            Assert.True(r.StepUntil(g => g.stateManager.State == State.AFTER_FIGHTING_MENU, 3));
            Assert.Equal("", r.Get(g => g.stateManager.winner));
            Press(r, Buttons.DPadDown, Buttons.A);
            Assert.Equal(State.MAIN_MENU, StateOf(r));
        }

        [Fact]
        public void PauseStopsTheRoundAndContinuesOrLeaves()
        {
            using GameRunner<Main> r = Start();
            Fight(r);
            Press(r, Buttons.Start);
            Assert.Equal(State.PAUSE_MENU, StateOf(r));
            Vector2 p = r.Get(g => g.ragdolls[0].Position);
            r.Step(30);
            Assert.Equal(p, r.Get(g => g.ragdolls[0].Position));
            Press(r, Buttons.A);
            Assert.Equal(State.FIGHTING, StateOf(r));
            Press(r, Buttons.Start, Buttons.DPadDown, Buttons.A);
            Assert.Equal(State.MAIN_MENU, StateOf(r));
        }
    }
}
