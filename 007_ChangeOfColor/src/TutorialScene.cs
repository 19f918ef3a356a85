/*
 * Runs the tutorial level as a step machine on m_stateIndex: each step in Update waits for a
 * condition, then queues a modal TutorialMessageBox whose message and mood lists pair up by index,
 * swaps the instruction image and advances. Conditions come from the base level's counters (flicks
 * per color, mental binders, ProgressionCounter) and from the player's sprite state. BeaconHit
 * feeds ProgressionCounter, and GoalReached is the only way from step 8 to 9, since Update has no
 * case for 8. Init must run first: it builds the text nodes and calls SetupWorld, which keeps the
 * goal out of the level until step 7.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using MiveFen;
using MiveFen.Graphics;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;

namespace ChangeOfColor
{
    public class TutorialScene : LevelScene
    {
        /// <summary>
        /// Tutorial step; Update handles 0 to 7, 9 and 10, and only GoalReached moves it from 8 to
        /// 9.
        /// </summary>
        private int m_stateIndex = 0;

        /// <summary>
        /// Full-screen instruction image whose animation is switched per step; it stops drawing
        /// once the binder step is done.
        /// </summary>
        private MiveFen_2D_Object m_background = new MiveFen_2D_Object();

        /// <summary>
        /// Movement flags for step 1; m_movedRight can only be set after m_movedLeft.
        /// </summary>
        private bool m_movedLeft = false;
        private bool m_movedRight = false;
        private bool m_jumped = false;

        /// <summary>
        /// Seconds waited in the timed steps 7 and 9; zeroed when step 7 ends so step 9 starts from
        /// zero.
        /// </summary>
        private double m_counter = 0;

        /// <summary>
        /// These texts are built in Init but added to Root2D only when their step begins, and
        /// removed when the color step ends.
        /// </summary>
        private MiveFen_TextNode m_thrownText;
        private MiveFen_TextNode m_redText;
        private MiveFen_TextNode m_blueText;
        private MiveFen_TextNode m_greenText;
        private MiveFen_TextNode m_yellowText;

        public override void Init()
        {
            // base.Init runs before ContentName is assigned; the texts and SetupWorld below then
            // load from "Content".
            base.Init();
            ContentName = "Content";

            InactivityController.ActivationDistance = 100;

            // Texts stack downward in 25-pixel rows: flick counter at y = 250, then red 275, blue
            // 300, green 325, yellow 350.
            float xpos = 50;
            float ypos = 250;
            float ydist = 25;

            m_thrownText = new MiveFen_TextNode(
                "Flick counter: 0",
                ContentName,
                "Fonts/MenuFont_Small");
            m_thrownText.Color = Color.Black;
            m_thrownText.Position = new Vector3(xpos, ypos, 0);
            m_thrownText.Alignment = OriginStates.ORIGIN_LEFT;
            ypos += ydist;

            m_redText = new MiveFen_TextNode(
                "0",
                ContentName,
                "Fonts/MenuFont_Small");
            m_redText.Color = Color.Red;
            m_redText.Position = new Vector3(xpos, ypos, 0);
            ypos += ydist;

            m_blueText = new MiveFen_TextNode(
                "0",
                ContentName,
                "Fonts/MenuFont_Small");
            m_blueText.Color = Color.Blue;
            m_blueText.Position = new Vector3(xpos, ypos, 0);
            ypos += ydist;

            m_greenText = new MiveFen_TextNode(
                "0",
                ContentName,
                "Fonts/MenuFont_Small");
            m_greenText.Color = Color.Green;
            m_greenText.Position = new Vector3(xpos, ypos, 0);
            ypos += ydist;

            m_yellowText = new MiveFen_TextNode(
                "0",
                ContentName,
                "Fonts/MenuFont_Small");
            m_yellowText.Color = Color.Yellow;
            m_yellowText.Position = new Vector3(xpos, ypos, 0);

            SetupWorld();
        }

        public override void SetupWorld()
        {
            // One sprite holds five images as named animations; CONTROLLER_1 shows first, and
            // Update switches to TUTORIAL_1 to 4 step by step.
            m_background.Sprite = new MiveFen_Sprite(0, 0, 800, 600);
            Animation background_anim = new Animation();
            m_background.Depth2D = 0.8f;

            background_anim.SetupAnimation(ContentName, "Textures/MenuItems/controller");
            m_background.Sprite.AddAnimation("CONTROLLER_1", background_anim);
            m_background.Sprite.ChangeAnimation("CONTROLLER_1");

            background_anim.SetupAnimation(ContentName, "Textures/MenuItems/tutorial_1");
            m_background.Sprite.AddAnimation("TUTORIAL_1", background_anim);

            background_anim.SetupAnimation(ContentName, "Textures/MenuItems/tutorial_2");
            m_background.Sprite.AddAnimation("TUTORIAL_2", background_anim);

            background_anim.SetupAnimation(ContentName, "Textures/MenuItems/tutorial_3");
            m_background.Sprite.AddAnimation("TUTORIAL_3", background_anim);

            background_anim.SetupAnimation(ContentName, "Textures/MenuItems/tutorial_4");
            m_background.Sprite.AddAnimation("TUTORIAL_4", background_anim);

            m_background.Position = new Vector3(400, 300, 0);
            GraphicsNode.AddNodeObjectToChildren(m_background);

            // Room and the walls are sized from the viewport, not from fixed numbers.
            int width = 0;
            int height = 0;

            width = MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width;
            height = MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height;
            Room = new Rectangle(
                0,
                0,
                width,
                height);
           

            // Each wall is a static, gravity-free rectangle 10% of the viewport thick and centred
            // on a screen edge, so half of it lies off screen; at 800x600 this one is 800x60
            // centred at (400, 600).
            BaseObject top_wall = new BaseObject();
            top_wall.SetupBaseSprite();
            top_wall.Sprite.Width = width;
            top_wall.Sprite.Height = (int)(height * 0.1f);
            top_wall.InitAsRectangle(Physics, width, height * 0.1f, 1);
            top_wall.Body.Rotation = 0;
            top_wall.Body.IgnoreGravity = true;
            top_wall.Body.IsStatic = true;
            top_wall.Body.Position = new Vector2(width * 0.5f, height);
            top_wall.Geomatry.FrictionCoefficient = 1;
            top_wall.SplashShader = new SplashShader(top_wall.Sprite);
            LevelItemNode.AddNodeObjectToChildren(top_wall);

            BaseObject bot_wall = new BaseObject();
            bot_wall.SetupBaseSprite();
            bot_wall.Sprite.Width = width;
            bot_wall.Sprite.Height = (int)(height * 0.1f);
            bot_wall.InitAsRectangle(Physics, width, height * 0.1f, 1);
            bot_wall.Body.Rotation = 0;
            bot_wall.Body.IgnoreGravity = true;
            bot_wall.Body.IsStatic = true;
            bot_wall.Body.Position = new Vector2(width * 0.5f, 0);
            bot_wall.SplashShader = new SplashShader(bot_wall.Sprite);
            bot_wall.Geomatry.FrictionCoefficient = 1;
            LevelItemNode.AddNodeObjectToChildren(bot_wall);

            // The side walls: at 800x600 this one is 80x600 centred at (0, 300), and the next is
            // centred at (800, 300).
            BaseObject right_wall = new BaseObject();
            right_wall.SetupBaseSprite();
            right_wall.Sprite.Width = (int)(width * 0.1f);
            right_wall.Sprite.Height = height;
            right_wall.InitAsRectangle(Physics, width * 0.1f, height, 1);
            right_wall.Body.Rotation = 0;
            right_wall.Body.IgnoreGravity = true;
            right_wall.Body.IsStatic = true;
            right_wall.Body.Position = new Vector2(0, height * 0.5f);
            right_wall.SplashShader = new SplashShader(right_wall.Sprite);
            right_wall.Geomatry.FrictionCoefficient = 1;
            LevelItemNode.AddNodeObjectToChildren(right_wall);

            BaseObject left_wall = new BaseObject();
            left_wall.SetupBaseSprite();
            left_wall.Sprite.Width = (int)(width * 0.1f);
            left_wall.Sprite.Height = height;
            left_wall.InitAsRectangle(Physics, width * 0.1f, height, 1);
            left_wall.Body.Rotation = 0;
            left_wall.Body.IgnoreGravity = true;
            left_wall.Body.IsStatic = true;
            left_wall.Body.Position = new Vector2(width, height * 0.5f);
            left_wall.SplashShader = new SplashShader(left_wall.Sprite);
            left_wall.Geomatry.FrictionCoefficient = 1;
            LevelItemNode.AddNodeObjectToChildren(left_wall);

            // The player starts near the bottom centre.
            Start = CreateStart();
            Start.Position = new Vector3(400, 500, 0);
            
            // The goal is set up here but only added to LevelItemNode and spawned in step 7, after
            // the beacon hits are counted.
            Goal = CreateGoal();
            Goal.SetupGoal(ContentName, false);

            // The mentor picture serves as the level background, narrowed to 450 pixels and moved
            // to x = 200; BeaconHit and GoalReached recolor it.
            Background = new Background("Content", "Textures/Alain/mentor_glad");
            Background.SetupBackground();
            Background.Sprite.Width = 450;
            Background.Position = new Vector3(200, Background.Position.Y, 0);
            GraphicsNode.AddNodeObjectToChildren(Background, "BACKGROUND");
        }

        public override Alex CreateAlex()
        {
            // The player is made non-mortal for the tutorial, which the farewell message later
            // refers to as protection.
            Alex ret_alex = base.CreateAlex();
            ret_alex.IsMortal = false;
            return ret_alex;
        }

        public override void Update(GameTime gameTime)
        {
            switch (m_stateIndex)
            {
                case 0:
                    // Step 0 waits until the player exists and shows the IDLE animation before the
                    // first message, which also switches the image to TUTORIAL_1.
                    if (Alex != null)
                    {
                        if (Alex.Sprite.CurrentAnimation.Name == "IDLE")
                        {
                            List<string> message = new List<string>();
                            message.Add("Allo young pupil. My name is Alain but you have probably heard of me already, yes?. I am here to show you zee tools you need to make great works of art. \r\n\r\n Lets start with the basics, yes?");
                            message.Add("We begin with zee movement. An artist needs to be able to move freely for zee inspiration to flow. \r\n\r\n You move around by moving zee left thumbstick left and right and you jump by pressing zee left bumper button. \r\n Try it now, yes");

                            List<string> state = new List<string>();
                            state.Add("ANGRY");
                            state.Add("ANGRY");
                            // Message and mood lists have equal lengths, so each page has its own
                            // mentor face.
                            TutorialMessageBox box1 = new TutorialMessageBox(message, state);
                            (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(box1);

                            m_stateIndex++;
                            m_background.Sprite.ChangeAnimation("TUTORIAL_1");
                        }
                    }

                    break;

                case 1:
                    // The flags are tested before this frame's input is recorded below, so the
                    // step advances on the frame after the last of the three is set.
                    if (m_jumped && m_movedLeft && m_movedRight)
                    {
                        List<string> message = new List<string>();
                        message.Add("Well done. An active artist is a productive artist.");
                        message.Add("Now we need to be able to paint.\r\n\r\nAny old painter can apply color to a surface by brush. A true artist feels the colors flow through him on the way to the canvas.\r\n\r\nFlick your paint by pressing the right trigger and releasing it.\r\nAim your paint by holding the right thumbstick in the direction your inspiration tells you they belong.");

                        List<string> state = new List<string>();
                        state.Add("HAPPY");
                        state.Add("NORMAL");
                        TutorialMessageBox box1 = new TutorialMessageBox(message, state);
                        (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(box1);
                        
                        Root2D.AddNodeObjectToChildren(m_thrownText);
                        // Reset here so step 2 counts only flicks made after this message.
                        NrOfThrownBalls = 0;

                        m_stateIndex++;
                        m_background.Sprite.ChangeAnimation("TUTORIAL_2");
                    }

                    // A non-None sprite effect counts as having moved left; a right move counts
                    // only once the effect is back to None after that.
                    if (Alex.Sprite.Effect != SpriteEffects.None)
                    {
                        m_movedLeft = true;
                    }
                    if (m_movedLeft && Alex.Sprite.Effect == SpriteEffects.None)
                    {
                        m_movedRight = true;
                    }

                    // A jump is taken from the player's current animation name.
                    if (Alex.Sprite.CurrentAnimation.Name == "JUMP")
                    {
                        m_jumped = true;
                    }

                    break;

                case 2:
                    // Step 2 waits for exactly ten flicks; until then the label shows the running
                    // count.
                    if (NrOfThrownBalls == 10)
                    {
                        List<string> message = new List<string>();
                        message.Add("Mm, I see zee artist in you is eager to come out. \r\n\r\nYou can also perform a maximum flick by pressing the right bumper, help when inspiration is far off.");
                        message.Add("You need to make sure that you vary yourself. Too much of the same paint is never a good thing.\r\n\r\nYou change your active color by pressing the A, B, X or Y buttons.\r\nDifferent colors have different attributes.");
                        message.Add("Blue will make objects heavier and red will make them lighter, might actually even make them fly\r\n\r\nGreen will separate objects will yellow will draw them closer. \r\n\r\nYou should try using them yes?\r\n Five of each should do.");

                        List<string> state = new List<string>();
                        state.Add("HAPPY");
                        state.Add("NORMAL");
                        state.Add("NORMAL");
                        TutorialMessageBox box1 = new TutorialMessageBox(message, state);
                        (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(box1);
                        
                        // The color counters restart so step 4 counts only throws made after this
                        // message.
                        NrOfYellowThrown = 0;
                        NrOfGreenThrown = 0;
                        NrOfBlueThrown = 0;
                        NrOfRedThrown = 0;

                        m_background.Sprite.ChangeAnimation("TUTORIAL_3");
                        m_stateIndex++;
                    }
                    else
                    {
                        m_thrownText.Text = "Flick counter: " + NrOfThrownBalls.ToString(); 
                    }

                    break;

                case 3:
                    // Step 3 lasts one frame: it spawns five rectangles and five circles as
                    // targets and shows the four color counters.
                    for (int i = 0; i < 5; i++)
                    {
                        CreateObject("RECTANGLE");
                        CreateObject("CIRCLE");
                    }
                    m_thrownText.Text = "Flick counter:";
                    Root2D.AddNodeObjectToChildren(m_redText, "RED");
                    Root2D.AddNodeObjectToChildren(m_blueText, "BLUE");
                    Root2D.AddNodeObjectToChildren(m_greenText, "GREEN");
                    Root2D.AddNodeObjectToChildren(m_yellowText, "YELLOW");

                    m_stateIndex++;
                    break;

                case 4:
                    // More than four means at least five of each color, as the message asks.
                    if (NrOfRedThrown > 4 && NrOfGreenThrown > 4 && NrOfBlueThrown > 4 && NrOfYellowThrown > 4)
                    {
                        List<string> message = new List<string>();
                        message.Add("Good, good. You are using your colors well");
                        message.Add("There is of course a last color. One might say the most important color of all\r\nBlack.\r\n\r\n It is a binding color, used to join objects togheter, a filler if you will. Without it everything would exist in its own world.");
                        message.Add("Select this color by pressing UP on the dpad.\r\n\r\nThe first object you hit will not show it's been hit, but when you hit a second object the two objects will be joined togheter.\r\n Should you wish to release the bond you press LEFT on the dpad to remove the last one or DOWN to remove all.");
                        message.Add("You should practice by making 3 connections, yes?");

                        List<string> state = new List<string>();
                        state.Add("HAPPY");
                        state.Add("NORMAL");
                        state.Add("NORMAL");
                        state.Add("ANGRY");
                        TutorialMessageBox box1 = new TutorialMessageBox(message, state);
                        (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(box1);
                        
                        // RemoveMentalBinders runs before step 5 starts counting MentalBinders.
                        RemoveMentalBinders();

                        m_background.Sprite.ChangeAnimation("TUTORIAL_4");
                        Root2D.RemoveNodeObjectFromChildren(m_thrownText);
                        Root2D.RemoveNodeObjectFromChildren(m_redText);
                        Root2D.RemoveNodeObjectFromChildren(m_greenText);
                        Root2D.RemoveNodeObjectFromChildren(m_blueText);
                        Root2D.RemoveNodeObjectFromChildren(m_yellowText);
                        m_stateIndex++;
                    }
                    // The labels are refreshed every frame in step 4, including the frame the step
                    // ends and they have just been removed.
                    m_redText.Text = NrOfRedThrown.ToString();
                    m_greenText.Text = NrOfGreenThrown.ToString();
                    m_yellowText.Text = NrOfYellowThrown.ToString();
                    m_blueText.Text = NrOfBlueThrown.ToString();
                    break;

                case 5:
                    // More than two means at least three joins, matching the request for three
                    // connections.
                    if (MentalBinders.Count > 2)
                    {
                        List<string> message = new List<string>();
                        message.Add("Good, you use your black well. \r\n\r\nYou should remember tho zat these binds can break if put under to much pressure");
                        message.Add("Now lets discuss inspiration.\r\nInspiration comes in many forms. For an artist it comes from your natural intuition of where different objects and colors belong. \r\n When you have found a spot of great inspiration all you need to do is apply the right color to it and it will flow onto your canvas");
                        
                        List<string> state = new List<string>();
                        state.Add("HAPPY");
                        state.Add("NORMAL");
                        TutorialMessageBox box1 = new TutorialMessageBox(message, state);
                        (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(box1);
                        
                        m_stateIndex++;
                        // The instruction image stops drawing from here on; the remaining steps
                        // use beacons and the background.
                        m_background.ShouldDraw = false;
                        
                    }
                    break;

                case 6:
                    // Step 6 lasts one frame, placing three beacons at (100, 400), (400, 300) and
                    // (700, 400).
                    BaseObject beacon_red = CreateBeacon("BEACON_RED");
                    beacon_red.Body.Position = new Vector2(100, 400);
                    LevelItemNode.AddNodeObjectToChildren(beacon_red, "BEACON_RED");

                    BaseObject beacon_blue = CreateBeacon("BEACON_BLUE");
                    beacon_blue.Body.Position = new Vector2(400, 300);
                    LevelItemNode.AddNodeObjectToChildren(beacon_blue, "BEACON_BLUE");

                    BaseObject beacon_green = CreateBeacon("BEACON_GREEN");
                    beacon_green.Body.Position = new Vector2(700, 400);
                    LevelItemNode.AddNodeObjectToChildren(beacon_green, "BEACON_GREEN");

                    m_stateIndex++;
                    break;

                case 7:
                    // Every BeaconHit call adds one to ProgressionCounter; once it equals 3, a
                    // 3.3-second wait runs before the goal appears at (400, 400).
                    if (ProgressionCounter == 3)
                    {
                        m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                        if (m_counter > 3.3)
                        {
                            List<string> message = new List<string>();
                            message.Add("It seems you have grasped the idea.");
                            message.Add("But you still seem to be lacking something, something that will bind it togheter.\r\n\r\nHmm... but of course, you need to add Black.");

                            List<string> state = new List<string>();
                            state.Add("HAPPY");
                            state.Add("ANGRY");
                            TutorialMessageBox box1 = new TutorialMessageBox(message, state);
                            (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(box1);

                            LevelItemNode.AddNodeObjectToChildren(Goal);
                            Goal.SpawnGoal();
                            Goal.Body.Position = new Vector2(400, 400);
                            // m_counter is zeroed so step 9 times its own 3.3 seconds; the step
                            // becomes 8, which Update leaves alone until GoalReached.
                            m_counter = 0;
                            m_stateIndex++;
                        }
                    }

                    break;

                case 9:
                    // Step 9 begins after GoalReached and waits 3.3 seconds before the farewell
                    // messages.
                    m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_counter > 3.3)
                    {
                        List<string> message = new List<string>();
                        message.Add("Thats it! you have created a real masterpiece if I may say so myself.");
                        message.Add("It is now time for you to go out in the world and create new and exciting paintings.\r\n\r\n But never forget that it was I, Alain McCalibur, that made you zee great artist you will become.");
                        message.Add("Oh and by zee way. While you have been in here you have been under my protection. \r\nIn zee real world a knock to zee head or a powerful drop can ruin you, so be careful, yes");
                        message.Add("No go and good luck.");

                        List<string> state = new List<string>();
                        state.Add("HAPPY");
                        state.Add("HAPPY");
                        state.Add("DISSAPOINTED");
                        state.Add("HAPPY");
                        TutorialMessageBox box1 = new TutorialMessageBox(message, state);
                        (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(box1);

                        m_stateIndex++;
                    }
                    break;
                case 10:
                    // Step 10 is reached the frame after the farewell box is queued, and sets
                    // IsExiting on every later update.
                    IsExiting = true;
                    break;
            }

            base.Update(gameTime);
        }

        public override void BeaconHit(Beacon beacon)
        {
            // Tints the background toward the beacon's color from the beacon's world position,
            // then counts the hit for step 7.
            Background.SetDesiredColor(beacon.Color, 1f, beacon.GlobalMatrix.Translation);
            ProgressionCounter += 1;
        }

        public override void GoalReached()
        {
            // Acts only in step 8, so reaching the goal at any other step does nothing here; it
            // stops physics, starts the black effect from the goal's position, clears the camera
            // target and moves to step 9.
            if (m_stateIndex == 8)
            {
                Physics.Enabled = false;
                Background.TriggerBlack(Goal.GlobalMatrix.Translation);
                (ManagerManager.CameraManager.Current2DCamera as Camera).Target = null;
                m_stateIndex++;
            }
        }
    }
}
