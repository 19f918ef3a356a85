/*
 * Checks the engine's startup and the rules the games build on. These cover the bare game's
 * managers and its pad, scene changes with and without exit and enter sequences, and the node
 * tree's IDs, transforms and deferred removal. They also cover stick and trigger reading, sprite
 * alignment, rotation and looping animation, and physics nodes that follow their bodies. Most
 * tests start a GameRunner and call engine code inside its Do, which runs it against the live
 * game. The sprite tests build their sprites before any runner exists.
 */
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using Games.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiveFen;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;
using MiveFen.Graphics;
using MiveFen_Physics2D;
using Xunit;

namespace MiveFen.Tests
{
    /// <summary>The engine's own start and the rules 007's jobs rest on: scene changes with their
    /// sequences, the node tree, the players' input and the physics nodes.</summary>
    public class EngineTests
    {
        /// <summary>A scene that logs its sequences and updates.</summary>
        class LoggingScene : MiveFen_Scene
        {
            /// <summary>
            /// Shared between the two scenes of a test, so it records the order of calls across
            /// both.
            /// </summary>
            public readonly List<string> Log;
            public readonly string Name;
            /// <summary>
            /// Each sequence call decrements it and reports done once it reaches zero, so a
            /// sequence lasts two updates. The counter is not reset, so a second sequence on the
            /// same scene ends on its first call.
            /// </summary>
            public int SequenceFrames = 2;

            public LoggingScene(string name, List<string> log) { Name = name; Log = log; }

            public override bool ExitSequence(GameTime gameTime) { Log.Add(Name + ".exit"); return --SequenceFrames <= 0; }
            public override bool EnterSequence(GameTime gameTime) { Log.Add(Name + ".enter"); return --SequenceFrames <= 0; }
            public override void Update(GameTime gameTime) { Log.Add(Name + ".update"); base.Update(gameTime); }
            public override void AfterRemove() { Log.Add(Name + ".removed"); base.AfterRemove(); }
        }

        class RemovedNode : MiveFen_Node
        {
            public bool WasRemoved;
            public override void AfterRemove() { WasRemoved = true; base.AfterRemove(); }
        }

        /// <summary>
        /// The bare game becomes the GameManager and uses an 800x600 back buffer. After five steps
        /// the pad has signed in as player 1, read by index 1 and not keyboard-controlled, and Back
        /// exits.
        /// </summary>
        [Fact]
        public void TheBareEngineStartsWithItsManagersAndBackOnThePadClosesIt()
        {
            using var r = new GameRunner<MiveFen_Game>(() => new MiveFen_Game());
            Assert.Same(r.Game, ManagerManager.GameManager);
            Assert.Equal(800, r.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(600, r.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            r.Step(5);
            // The virtual pad signed in as player 1, with the engine's button parser.
            Assert.Single(r.Game.Players);
            Assert.False(r.Game.Players[1].IsKeyboardControlled);
            r.Press(Buttons.Back);
            Assert.True(r.Exited);
        }

        [Fact]
        public void SceneChangesRunTheExitThenTheEnterSequenceBeforeUpdatesOrSwapAtOnce()
        {
            using var r = new GameRunner<MiveFen_Game>(() => new MiveFen_Game());
            var log = new List<string>();
            var first = new LoggingScene("a", log);
            var second = new LoggingScene("b", log);
            var handler = new MiveFen_SceneHandler();
            r.Do(g =>
            {
                handler.ChangeScene(first, false);
                handler.Update(new GameTime());
                handler.ChangeScene(second, true);
                for (int i = 0; i < 5; i++)
                    handler.Update(new GameTime());
            });
            // The first update runs scene a directly. After the change with sequences, the five
            // updates go two to a's exit, two to b's enter, and only the fifth to b's Update.
            Assert.Equal(new[] { "a.update", "a.exit", "a.exit", "b.enter", "b.enter", "b.update" }, log);
            Assert.Same(second, handler.CurrentScene);

            log.Clear();
            // A change without sequences swaps on the call itself. The old scene gets AfterRemove,
            // and no update or sequence is logged.
            r.Do(g => handler.ChangeScene(first, false));
            Assert.Equal(new[] { "b.removed" }, log);
            Assert.Same(first, handler.CurrentScene);
        }

        [Fact]
        public void NodesTakeTheirParentsIdAndAreDroppedOnTheUpdateAfterTheyAskToBeRemoved()
        {
            using var r = new GameRunner<MiveFen_Game>(() => new MiveFen_Game());
            var root = new MiveFen_Node(false);
            var child = new RemovedNode();
            var grandChild = new MiveFen_Node();
            // An unnamed child is numbered by the order it was added, so the second one, child,
            // gets ".1". A named child takes its name as the last part.
            root.AddNodeObjectToChildren(new MiveFen_Node());
            root.AddNodeObjectToChildren(child);
            child.AddNodeObjectToChildren(grandChild, "HAND");
            Assert.Equal("ROOT_2D.1", child.NodeID);
            Assert.Equal("ROOT_2D.1.HAND", grandChild.NodeID);
            Assert.Same(grandChild, root.Traverse("ROOT_2D.1.HAND"));

            child.Position = new Vector3(10, 20, 0);
            // The grandchild's global matrix holds the parent's translation only after an Update
            // has passed down the tree.
            r.Do(g => root.Update(new GameTime()));
            Assert.Equal(new Vector3(10, 20, 0), grandChild.GlobalMatrix.Translation);

            // Setting Remove does nothing until the next Update. There the child is dropped, its
            // AfterRemove runs, and the root goes from two children to one.
            child.Remove = true;
            r.Do(g => root.Update(new GameTime()));
            Assert.True(child.WasRemoved);
            Assert.Equal(1, root.NrOfChildren);
        }

        [Fact]
        public void AGlobalPointComesBackToTheLocalPointOfAStretchedTurnedNode()
        {
            using var r = new GameRunner<MiveFen_Game>(() => new MiveFen_Game());
            var root = new MiveFen_Node(false);
            var node = new MiveFen_Node();
            // Scaling X by 2 and turning by 90 on Z, which is in degrees as the rotation test
            // below shows, makes the inverse non-trivial. GlobalToLocal2D must undo both and the
            // translation, to three decimals.
            node.Position = new Vector3(100, 50, 0);
            node.Scale = new Vector3(2, 1, 1);
            node.Rotation = new Vector3(0, 0, 90);
            root.AddNodeObjectToChildren(node);
            r.Do(g => root.Update(new GameTime()));
            Vector3 local = new Vector3(10, 20, 0);
            Vector3 back = node.GlobalToLocal2D(Vector3.Transform(local, node.GlobalMatrix));
            Assert.Equal(local.X, back.X, 3);
            Assert.Equal(local.Y, back.Y, 3);
        }

        [Fact]
        public void TheGamesStickNamesReadTheLeftStickToMoveAndTheRightStickToAim()
        {
            using var r = new GameRunner<MiveFen_Game>(() => new MiveFen_Game());
            // VirtualPad is set through static calls, so the sticks and triggers are put back to
            // rest at the end of the test.
            r.Do(g => VirtualPad.SetThumbSticks(new Vector2(-1, 0), new Vector2(1, -1)));
            r.Do(g => VirtualPad.SetTriggers(0, 1));
            r.Step(3);
            MiveFen_ControllerManager input = ManagerManager.ControllerManager;
            Assert.Equal(-1, input.GetStateOfControll(1, FloatStates.LEFT_THUMBSTICK_X), 2);
            // LEFTSTICK_X and LEFT_THUMBSTICK_X read the same stick.
            Assert.Equal(-1, input.GetStateOfControll(1, FloatStates.LEFTSTICK_X), 2);
            Assert.Equal(1, input.GetStateOfControll(1, FloatStates.RIGHT_THUMBSTICK_X), 2);
            // The right stick's Y of -1 comes back as -1, unflipped.
            Assert.Equal(-1, input.GetStateOfControll(1, FloatStates.RIGHT_THUMBSTICK_Y), 2);
            Assert.Equal(1, input.GetStateOfControll(1, FloatStates.RIGHT_TRIGGER), 2);
            r.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            r.Do(g => VirtualPad.SetTriggers(0, 0));
        }

        [Fact]
        public void ASceneDrawsANodeWithoutASpriteAndUpdatesATextWithoutAFont()
        {
            // A bare 2D node draws nothing; a text node built bare gets its font later.
            using var r = new GameRunner<MiveFen_Game>(() => new MiveFen_Game());
            // A bare 2D object has no sprite and the text node no font; three steps that draw and
            // update without error leave the scene current.
            var scene = new MiveFen_Scene();
            scene.Root2D.AddNodeObjectToChildren(new MiveFen_2D_Object());
            scene.Root2D.AddNodeObjectToChildren(new MiveFen_TextNode());
            r.Do(g => { g.SceneHandler = new MiveFen_SceneHandler(); g.SceneHandler.ChangeScene(scene, false); });
            r.Step(3);
            Assert.Same(scene, r.Game.SceneHandler.CurrentScene);
        }

        [Fact]
        public void ASpriteSetToTopLeftAfterItsFirstAnimationCentredItDrawsFromItsCorner()
        {
            // As 007's controls picture and backgrounds: the animation aligns the sprite at its
            // middle (the default), then the alignment is set to top-left before the updates.
            var sprite = new MiveFen_Sprite(0, 0, 800, 600);
            sprite.AddAnimation("BASE", new Animation { FrameWidth = 800, FrameHeight = 600, NrFrames = 1 });
            sprite.ChangeAnimation("BASE");
            // The animation's 800x600 frame is centred by default: 800/2 and 600/2 give (400,
            // 300).
            Assert.Equal(new Vector2(400, 300), sprite.Origin);

            // The new alignment applies on the next Update, which moves the origin to the corner.
            sprite.Alignment = OriginStates.TopLeft;
            sprite.Update(new GameTime());
            Assert.Equal(Vector2.Zero, sprite.Origin);
        }

        [Fact]
        public void ASpriteTurnsTowardsAPointInDegreesAndALoopGoesBackToItsStartFrame()
        {
            // Rotation is held in degrees: a point to the right is a quarter turn from straight down.
            var sprite = new MiveFen_Sprite(0, 0, 64, 64);
            // A point at (10, 0) from the sprite gives -90 degrees, a quarter turn from straight
            // down.
            sprite.RotateTowardsPoint(new Vector2(10, 0));
            Assert.Equal(-90f, sprite.Rotation, 3);

            // Two frames from the sheet's second frame: the loop comes back to it, not to the corner.
            using var r = new GameRunner<MiveFen_Game>(() => new MiveFen_Game());
            // The sheet is 256 wide, four 64-pixel frames, and the loop covers the second and
            // third, starting at X 64. At 10 FPS, two updates of 0.2 seconds each bring it back to
            // frame 1 and X 64, not to X 0.
            var loop = new Animation { FrameWidth = 64, FrameHeight = 64, NrFrames = 2, FPS = 10, IsLoop = true, StartX = 64, X = 64, CurrentFrame = 1 };
            // The texture needs the game's GraphicsDevice, so it is created inside Do.
            r.Do(g => loop.SpriteSheet = new Microsoft.Xna.Framework.Graphics.Texture2D(g.GraphicsDevice, 256, 64));
            GameTime tick = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(0.2));
            loop.Update(tick);
            loop.Update(tick);
            Assert.Equal(1, loop.CurrentFrame);
            Assert.Equal(64, loop.X);
        }

        [Fact]
        public void APhysicsNodeFollowsItsBodyAndLeavesTheSimulatorWithTheNode()
        {
            using var r = new GameRunner<MiveFen_Game>(() => new MiveFen_Game());
            // Gravity is positive on Y, so a falling body's Y grows.
            var physics = new PhysicsSimulator(new Vector2(0, 900));
            var root = new MiveFen_Node(false);
            var box = new MiveFen_Basic2DPhysicsObject();
            box.Position = new Vector3(100, 50, 0);
            // Position is set before InitAsRectangle, and the body starts there at (100, 50) as
            // asserted below.
            box.InitAsRectangle(physics, 20, 20, 1);
            root.AddNodeObjectToChildren(box);
            Assert.Equal(new Vector2(100, 50), box.Body.Position);

            r.Do(g =>
            {
                for (int i = 0; i < 30; i++)
                {
                    // The simulator steps first, then the node update copies the body's new
                    // position into the node; after 30 steps of 0.01 the body is below 50 and the
                    // node matches it.
                    physics.Update(0.01f);
                    root.Update(new GameTime());
                }
            });
            Assert.True(box.Body.Position.Y > 50);
            Assert.Equal(box.Body.Position.Y, box.Position.Y);

            box.Remove = true;
            // The node update handles Remove before the physics step, and afterwards the box's
            // geometry is gone from the simulator's list.
            r.Do(g => { root.Update(new GameTime()); physics.Update(0.01f); });
            Assert.DoesNotContain(box.Geomatry, physics.GeomList);
        }
    }
}
