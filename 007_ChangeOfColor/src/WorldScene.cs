/*
 * Shows a gallery where the player picks a painting to work on. Init builds the backdrop and an
 * empty parent node for the paintings. SequenceLoad then adds the paintings and the on-screen
 * control hints one step per call, and finally applies the saved profile. All paintings hang off
 * that one node, and Update slides the node horizontally toward a target that moves 1000 units per
 * painting. Each input method either passes the press to the painting the player has opened or
 * changes the selection or the tutorial marker. A colour post-process is inserted on entry, its
 * Timer is ramped by FadeIn and FadeOut, and it is removed in AfterRemove.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;
using Microsoft.Xna.Framework.Content;

using MiveFen;

using Microsoft.Xna.Framework.GamerServices;

namespace ChangeOfColor
{
    public class WorldScene : BaseScene
    {
        #region Fields

        /// <summary>
        /// Kept in load order, so a painting's index here is also its level index, as used with
        /// Profile.CurrentLevelIndex and SetupPaintingToProfile(i).
        /// </summary>
        private List<Painting> m_paintings = new List<Painting>();

        /// <summary>
        /// Index into m_paintings. MoveToNextPainting and MoveToPreviousPainting keep it between 0
        /// and Count - 1, and SetupWorldToProfile sets it from the profile.
        /// </summary>
        private int m_currentlySelectedPainting = 0;

        /// <summary>
        /// Parent of every painting, so moving this node's position scrolls all paintings together.
        /// </summary>
        private MiveFen_Node m_paintingsNode;

        /// <summary>
        /// Horizontal position the paintings node slides toward in Update. It moves in steps of
        /// 1000, the same spacing as the painting positions 300, 1300 and 2300. For index 2 the
        /// target is x = -2000, which puts the painting at 2300 at an effective x of 300.
        /// </summary>
        private Vector3 m_paintingNodeTarget = Vector3.Zero;

        /// <summary>
        /// Fade effect. FadeIn and FadeOut move its Timer between 0 and 1.
        /// </summary>
        private ColorByValuePostProcess m_shader = new ColorByValuePostProcess();

        /// <summary>
        /// EnterSequence runs repeatedly until it returns true, so this flag stops the shader being
        /// inserted once per call.
        /// </summary>
        private bool m_shaderAdded = false;

        /// <summary>
        /// True while the selection is on the tutorial marker rather than a painting. Left and
        /// right are ignored in this mode, and Enter loads another scene instead of opening a
        /// painting.
        /// </summary>
        private bool m_tutorialHighligted = false;

        /// <summary>
        /// Marker drawn over the rectangle set in Init. It sits in the post-process list only while
        /// m_tutorialHighligted is true.
        /// </summary>
        private MarkerPostProcess m_tutorial;

        #endregion

        #region Properties

        /// <summary>
        /// While true, EnterPressed opens a painting only if the painting before it IsCleared.
        /// </summary>
        private bool m_checkClearedStatus = true;

        #endregion


        #region Delegates
        #endregion

        public WorldScene() 
        {
        }

        #region Init
        /// <summary>
        /// Inits a new scene
        /// </summary>
        public override void Init()
        {
            // Passed to ChangePlayerState once EnterSequence completes.
            PlayerState = PlayerStates.WORLD;

            // Every asset loaded by this scene goes through this content name.
            ContentName = "WORLD-Content";

            #region Node making

            //Wall
            MiveFen_2D_Object wall = new MiveFen_2D_Object();
            // The wall and foreground share this position and the 800x600 sprite size, so the two
            // images overlay each other.
            wall.Position = new Vector3(400, 300, 0);
            wall.Sprite = new MiveFen.Graphics.MiveFen_Sprite(0, 0, 800, 600);
            MiveFen.Graphics.Animation wallAnimation = new MiveFen.Graphics.Animation();
            wallAnimation.SetupAnimation(ContentName, "Textures/Gallery/wall");
            wall.Sprite.AddAnimation("BASE", wallAnimation);
            wall.Sprite.ChangeAnimation("BASE");
            // Different Depth2D values (1.0 here, 0.3 for the foreground) order the two layers
            // relative to each other.
            wall.Depth2D = 1.0f;
            Root2D.AddNodeObjectToChildren(wall);

            //Foreground
            MiveFen_2D_Object foreground = new MiveFen_2D_Object();
            foreground.Position = new Vector3(400, 300, 0);
            foreground.Sprite = new MiveFen.Graphics.MiveFen_Sprite(0, 0, 800, 600);
            MiveFen.Graphics.Animation foregroundAnimation = new MiveFen.Graphics.Animation();
            foregroundAnimation.SetupAnimation(ContentName, "Textures/Gallery/foreground");
            // "NOT_DONE" is the default image. SetupWorldToProfile switches to "DONE" once the
            // profile records the tutorial as finished.
            foreground.Sprite.AddAnimation("NOT_DONE", foregroundAnimation);
            foreground.Sprite.ChangeAnimation("NOT_DONE");

            foregroundAnimation = new MiveFen.Graphics.Animation();
            foregroundAnimation.SetupAnimation(ContentName, "Textures/Gallery/foreground_AlainColor");
            foreground.Sprite.AddAnimation("DONE", foregroundAnimation);
            foreground.Depth2D = 0.3f;
            // Named so that SetupWorldToProfile can find it with GetNodeObjectFromChildren.
            Root2D.AddNodeObjectToChildren(foreground, "FOREGROUND");

            // Area the tutorial marker highlights. The marker is only added to the shader list in
            // DownPressed.
            Rectangle r = new Rectangle(400, 500, 200, 100);
            m_tutorial = new MarkerPostProcess(r);
            m_tutorial.Color = Color.LightBlue;

            // Must exist before SequenceLoad runs, because cases 0 to 2 attach the paintings to
            // it.
            m_paintingsNode = new MiveFen_Node();
            Root2D.AddNodeObjectToChildren(m_paintingsNode, "PAINTINGS");
            #endregion
        }
        #endregion

        #region Sequence Loading
        /// <summary>
        /// Load step counter, advanced once per completed case. When it reaches 7, each further
        /// call runs case 7 again and returns true.
        /// </summary>
        private int m_loadIndex = 0;

        /// <summary>
        /// Used a a way to load sprites in more than one frame, to free up performance requirments
        /// </summary>
        /// <returns>True when loading is done</returns>
        public override bool SequenceLoad()
        {
            // The hint row is placed relative to the viewport. Its y is 5% of the height, for
            // example 30 for a 600-high viewport.
            Viewport v = MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport;
            float height = v.Height * 0.05f;

            // Each call does only one case's worth of work and returns false, spreading the
            // loading over several frames until case 7 reports completion.
            switch(m_loadIndex)
            {
                case 0:
                    // Paintings are placed 1000 units apart on x, matching the 1000-unit scroll
                    // step used by the move methods.
                    Painting p = new Painting(2, 1, new Rectangle(0, 0, 350, 217), "Textures/Paintings/Water", ContentName, 4);
                    p.Position = new Vector3(300, 150, 0);
                    m_paintingsNode.AddNodeObjectToChildren(p, "PAINTING_1");
                    m_paintings.Add(p);
                    m_loadIndex++;
                    break;
                case 1:
                    // Painting_2 is stored in List<Painting>, so it is treated through the
                    // Painting members like the other paintings.
                    Painting_2 p2 = new Painting_2(4, 2, new Rectangle(0, 0, 350, 217), "Textures/Paintings/Bamboo", ContentName, 6);
                    p2.Position = new Vector3(1300, 150, 0);
                    m_paintingsNode.AddNodeObjectToChildren(p2, "PAINTING_2");
                    m_paintings.Add(p2);
                    m_loadIndex++;
                    break;
                case 2:
                    Painting_3 p3 = new Painting_3(6, 2, new Rectangle(0, 0, 420, 210), "Textures/Paintings/TreeWall", ContentName, 10);
                    p3.Position = new Vector3(2300, 150, 0);
                    m_paintingsNode.AddNodeObjectToChildren(p3, "PAINTING_3");
                    m_paintings.Add(p3);
                    m_loadIndex++;
                    break;
                case 3:
                    // "Pick" hint: an A-button icon with its label. X positions are fractions of
                    // the viewport width, for example 0.30 × 800 = 240.
                    MiveFen_2D_Object aButton =  new MiveFen_2D_Object();
                    aButton.Sprite = new MiveFen.Graphics.MiveFen_Sprite(0, 0, 30, 30);
                    MiveFen.Graphics.Animation atoButton = new MiveFen.Graphics.Animation();
                    atoButton.SetupAnimation(ContentName, "Textures/MenuItems/aButton");
                    aButton.Sprite.AddAnimation("BASE", atoButton);
                    aButton.Sprite.ChangeAnimation("BASE");
                    aButton.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.30f, height, 0);
                    Root2D.AddNodeObjectToChildren(aButton);


                    MiveFen_TextNode atbutton = new MiveFen_TextNode("Pick", ContentName, "Fonts/MenuFont_Small", (int)(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.10f), 0);
                    atbutton.Color = Color.Black;
                    atbutton.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.35f, height, 0);
                    Root2D.AddNodeObjectToChildren(atbutton);
                    m_loadIndex++;
                    break;
                case 4:
                    // This icon has two animations, an arrow ("BASE") and a B button ("B"). The
                    // input methods swap between them and change its rotation as the hint's
                    // meaning changes.
                    MiveFen_2D_Object arrowimage = new MiveFen_2D_Object();
                    arrowimage.Sprite = new MiveFen.Graphics.MiveFen_Sprite(0, 0, 40, 40);
                    MiveFen.Graphics.Animation arrowAnimation = new MiveFen.Graphics.Animation();
                    arrowAnimation.SetupAnimation(ContentName, "Textures/MenuItems/arrow");
                    arrowimage.Sprite.AddAnimation("BASE", arrowAnimation);
                    arrowAnimation = new MiveFen.Graphics.Animation();
                    arrowAnimation.SetupAnimation(ContentName, "Textures/MenuItems/bButton");
                    arrowimage.Sprite.AddAnimation("B", arrowAnimation);
                    arrowimage.Sprite.ChangeAnimation("BASE");
                    arrowimage.Rotation = new Vector3(0, 0, -90);
                    arrowimage.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.44f, height, 0);
                    Root2D.AddNodeObjectToChildren(arrowimage, "ArrowImage");

                    // "ArrowText" label. The input methods rewrite it to "Tutorial", "Back" or
                    // "Paintings" depending on where the selection is.
                    MiveFen_TextNode arrowtxt = new MiveFen_TextNode("Tutorial", ContentName, "Fonts/MenuFont_Small", (int)(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.10f), 0);
                    arrowtxt.Color = Color.Black;
                    arrowtxt.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.52f, height, 0);
                    Root2D.AddNodeObjectToChildren(arrowtxt, "ArrowText");
                    m_loadIndex++;
                    break;
                case 5:
                    // Left and right arrows, rotated 0 and 180 degrees. They are hidden while the
                    // tutorial marker is selected and shown again when leaving it.
                    MiveFen_2D_Object arrowabove = new MiveFen_2D_Object(ContentName, "Textures/MenuItems/arrow", 40, 40);
                    arrowabove.Rotation = new Vector3(0, 0, 0);
                    arrowabove.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.65f, height, 0);
                    Root2D.AddNodeObjectToChildren(arrowabove, "ArrowLeft");

                    MiveFen_2D_Object arrowbelow = new MiveFen_2D_Object(ContentName, "Textures/MenuItems/arrow", 40, 40);
                    arrowbelow.Rotation = new Vector3(0, 0, 180);
                    arrowbelow.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.70f, height, 0);
                    Root2D.AddNodeObjectToChildren(arrowbelow, "ArrowRight");
                    m_loadIndex++;
                    break;
                case 6:
                    // "ArrowDirText" label. It is hidden in tutorial mode and renamed "Switch
                    // painting part" while a painting is open.
                    MiveFen_TextNode arrowdirtext = new MiveFen_TextNode("Switch painting", ContentName, "Fonts/MenuFont_Small", (int)(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.2f), 0);
                    arrowdirtext.Color = Color.Black;
                    arrowdirtext.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.85f, height, 0);
                    Root2D.AddNodeObjectToChildren(arrowdirtext, "ArrowDirText");
                    m_loadIndex++;
                    break;

                case 7:
                    // Runs only after every painting and the foreground exist, because it iterates
                    // m_paintings and looks up "FOREGROUND".
                    SetupWorldToProfile();

                    return true; // Load done
            }

            return false;
        }
        #endregion

        #region Profile
        /// <summary>
        /// Copies saved progress into the scene and jumps the view to the stored level without
        /// animation.
        /// </summary>
        private void SetupWorldToProfile()
        {
            if (Profile.Data.TutorialFinished)
            {
                (Root2D.GetNodeObjectFromChildren("FOREGROUND", true) as MiveFen_2D_Object).Sprite.ChangeAnimation("DONE");
            }

            for (int i = 0; i < m_paintings.Count; i++)
            {
                // Each painting receives its own index so it can read its own saved state.
                m_paintings[i].SetupPaintingToProfile(i);
            }

            // Setting the position and the target to the same value means Update has nothing to
            // slide. For example, CurrentLevelIndex 1 gives x = -1000 for both.
            m_paintingsNode.Position = new Vector3(-(Profile.CurrentLevelIndex * 1000), 0, 0);
            m_paintingNodeTarget = new Vector3(-(Profile.CurrentLevelIndex * 1000), 0, 0);
            m_currentlySelectedPainting = Profile.CurrentLevelIndex;
        }
        #endregion

        #region Enter Sequence
        /// <summary>
        /// Used as a enter sequence into the scene. 
        /// Depending on the seq the sequence is responsible for understanding the players input
        /// </summary>
        /// <returns>Return true when the scene is ready for play</returns>
        public override bool EnterSequence(GameTime gameTime)
        {
            // Inserting at index 0 places the fade shader at the front of the post-process list.
            // The menu music starts at the same moment.
            if (m_shaderAdded == false)
            {
                MiveFen.ManagerManager.GraphicsManager.PostProcessShaders.Insert(0, m_shader);
                (MiveFen.ManagerManager.GameManager as ChangeOfColor_Game).ChangeMusicState(MusicState.MENU);
                m_shaderAdded = true;
            }

            // The base sequence decides when entry is finished. Only then does the scene take
            // over: player state, camera reset and highlighting the selected painting.
            if (base.EnterSequence(gameTime))
            {
                (MiveFen.ManagerManager.GameManager as ChangeOfColor_Game).ChangePlayerState(this.PlayerState);
                MiveFen.ManagerManager.CameraManager.Current2DCamera.Init();

                // Relies on m_currentlySelectedPainting having been set by SetupWorldToProfile
                // during loading.
                m_paintings[m_currentlySelectedPainting].Highlight();

                return true;
            }

            return false;
        }

        public override void AfterRemove()
        {
            // The marker is only in the shader list while the tutorial is highlighted, so it is
            // removed only in that case.
            if (m_tutorialHighligted == true)
            {
                MiveFen.ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_tutorial);
            }
            MiveFen.ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_shader);
            base.AfterRemove();
        }
        #endregion

        #region Fade Transition
        /// <summary>
        /// Adds elapsed seconds to the shader Timer and reports completion once it passes 1,
        /// clamping it there. At 60 frames per second this takes about 60 frames.
        /// </summary>
        public override bool FadeIn(GameTime gameTime)
        {
            m_shader.Timer += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (m_shader.Timer > 1.0f)
            {
                m_shader.Timer = 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reverse of FadeIn: counts the Timer down and reports completion once it drops below 0,
        /// clamping it to 0.
        /// </summary>
        public override bool FadeOut(GameTime gameTime)
        {
            m_shader.Timer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (m_shader.Timer < 0.0f)
            {
                m_shader.Timer = 0.0f;
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// The main loop for the scene
        /// </summary>
        /// <param name="gameTime">The current game time</param>
        public override void Update(GameTime gameTime)
        {
            // Shown only once the scene has entered. Clearing ShowWelcome afterwards queues the
            // welcome dialog just once.
            if (Profile.ShowWelcome == true && HasEntered == true)
            {
                List<string> list = new List<string>();
                list.Add("Welcome aspiring artist. I am Alain and I will be your mentor. \r\n\r\n This is the gallery where you will display your works of art. ");
                list.Add("If you are uncertain of how to use your abilities you might want to check out my coloring book down on zee bench zere. \r\n\r\n You might also want to open zee menu by pressing START to adjust zee screen or alter the volume.");
                list.Add("I am eagerly awaiting your masterpieces, so get going yes.");

                // Parallel to the message list: one expression per page, in the same order and
                // count.
                List<string> list2 = new List<string>();
                list2.Add("NORMAL");
                list2.Add("NORMAL");
                list2.Add("HAPPY");

                TutorialMessageBox m = new TutorialMessageBox(list, list2);
                (MiveFen.ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(m);
                Profile.ShowWelcome = false;
            }
            
            //Update
            Vector3 dir = m_paintingNodeTarget - m_paintingsNode.Position;
            // Distance still to travel. Movement stops once within 10 units.
            float l = dir.Length();
            if (l > 10)
            {
                dir.Normalize();
                // Speed is max(300, distance) units per second. A 1000-unit jump starts at 1000
                // units per second and slows as it closes in, never dropping below 300.
                m_paintingsNode.Position += dir * (MathHelper.Max(300, l) * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            base.Update(gameTime);
        }

        #region Inputcontroll

        /// <summary>
        /// Start is pressed and scene is entered
        /// </summary>
        public virtual void EnterPressed()
        {
            // Every input handler ignores presses until the scene has finished entering.
            if (HasEntered)
            {
                if (m_tutorialHighligted == false)
                {
                    // In trial mode only the first painting can be opened. The highlight is
                    // removed and CallSceneReEnterFunction is set, so ReEnterFromModal restores
                    // the highlight when the dialog closes.
                    if ((m_currentlySelectedPainting != 0) && (Guide.IsTrialMode))
                    {
                        m_paintings[m_currentlySelectedPainting].DeHighlight();

                        List<string> list = new List<string>();
                        list.Add("This painting is not available in trial version. \r\n\r\n Please purchase full version to enjoy this painting");

                        List<string> list2 = new List<string>();
                        list2.Add("DISSAPOINTED");

                        TutorialMessageBox m = new TutorialMessageBox(list, list2);
                        m.CallSceneReEnterFunction = true;
                        (MiveFen.ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(m);

                        return;
                    }
                        
                    try
                    {
                        // The && short-circuits at index 0, so the first painting is always
                        // allowed and m_paintings[-1] is never read. Any other painting needs the
                        // previous one cleared while m_checkClearedStatus is true.
                        if ((m_currentlySelectedPainting != 0) && (m_checkClearedStatus == true) && (m_paintings[m_currentlySelectedPainting - 1].IsCleared == false))
                        {
                            List<string> list = new List<string>();
                            List<string> list2 = new List<string>();

                            list.Add("You should focus your mind on one painting at zee time. \r\n\r\n Then and only then can you move on to another.");
                            list2.Add("DISSAPOINTED");

                            TutorialMessageBox m = new TutorialMessageBox(list, list2);
                            (MiveFen.ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(m);
                        }
                        else
                        {
                            // Opens the painting and stores its index as the current level. The
                            // hints then switch to in-painting controls: B for back, plus left and
                            // right for switching parts.
                            m_paintings[m_currentlySelectedPainting].EnterPressed();
                            Profile.CurrentLevelIndex = m_currentlySelectedPainting;
                            (Root2D.GetNodeObjectFromChildren("ArrowText", true) as MiveFen_TextNode).Text = "Back";
                            (Root2D.GetNodeObjectFromChildren("ArrowImage", true) as MiveFen_2D_Object).Rotation = new Vector3(0, 0, 0);
                            (Root2D.GetNodeObjectFromChildren("ArrowImage", true) as MiveFen_2D_Object).Sprite.ChangeAnimation("B");
                            (Root2D.GetNodeObjectFromChildren("ArrowDirText", true) as MiveFen_TextNode).ShouldDraw = true;
                            (Root2D.GetNodeObjectFromChildren("ArrowDirText", true) as MiveFen_TextNode).Text = "Switch painting part";
                            (Root2D.GetNodeObjectFromChildren("ArrowRight", true) as MiveFen_2D_Object).ShouldDraw = true;
                            (Root2D.GetNodeObjectFromChildren("ArrowLeft", true) as MiveFen_2D_Object).ShouldDraw = true;
                        }   
                    }
                    catch (Exception e)
                    {
                        string s = e.Message;
                        throw new Exception("Level is currently unavailable");
                    }
                }
                else
                {
                    (MiveFen.ManagerManager.GameManager.SceneHandler as SceneHandler).LoadScene(2);
                }
            }
        }

        /// <summary>
        /// When a painting is open (IsSelected) the press goes to the painting. Otherwise the
        /// selection moves right with a sound. Nothing happens while the tutorial is highlighted.
        /// </summary>
        public virtual void RightPressed()
        {
            if (HasEntered)
            {
                if (m_tutorialHighligted == false)
                {
                    if (m_paintings[m_currentlySelectedPainting].IsSelected)
                    {
                        m_paintings[m_currentlySelectedPainting].RightPressed();
                    }
                    else
                    {
                        MoveToNextPainting();
                        MiveFen.ManagerManager.SoundManager.GetCue("PopUp").Play(); //#Audio
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of RightPressed: either forwards to the open painting or moves the selection
        /// left.
        /// </summary>
        public virtual void LeftPressed()
        {
            if (HasEntered)
            {
                if (m_tutorialHighligted == false)
                {
                    if (m_paintings[m_currentlySelectedPainting].IsSelected)
                    {
                        m_paintings[m_currentlySelectedPainting].LeftPressed();
                    }
                    else
                    {
                        MoveToPreviousPainting();
                        MiveFen.ManagerManager.SoundManager.GetCue("PopDown").Play(); //#Audio
                    }
                }
            }
        }

        /// <summary>
        /// Not blocked by tutorial mode. Pressing up while on the tutorial marker returns to the
        /// current painting: the painting is highlighted again, the marker is removed and the
        /// gallery hints are restored.
        /// </summary>
        public virtual void UpPressed()
        {
            if (HasEntered)
            {
                if (m_paintings[m_currentlySelectedPainting].IsSelected)
                {
                    m_paintings[m_currentlySelectedPainting].UpPressed();
                }
                else if (m_tutorialHighligted == true)
                {
                    m_paintings[m_currentlySelectedPainting].Highlight();
                    MiveFen.ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_tutorial);
                    m_tutorialHighligted = false;
                    (Root2D.GetNodeObjectFromChildren("ArrowText", true) as MiveFen_TextNode).Text = "Tutorial";
                    (Root2D.GetNodeObjectFromChildren("ArrowImage", true) as MiveFen_2D_Object).Rotation = new Vector3(0, 0, -90);
                    (Root2D.GetNodeObjectFromChildren("ArrowDirText", true) as MiveFen_TextNode).ShouldDraw = true;
                    (Root2D.GetNodeObjectFromChildren("ArrowRight", true) as MiveFen_2D_Object).ShouldDraw = true;
                    (Root2D.GetNodeObjectFromChildren("ArrowLeft", true) as MiveFen_2D_Object).ShouldDraw = true;
                }
            }
        }

        /// <summary>
        /// Pressing down while no painting is open moves the selection to the tutorial marker. The
        /// painting loses its highlight, the marker goes to the front of the shader list and the
        /// painting-switch arrows are hidden.
        /// </summary>
        public virtual void DownPressed()
        {
            if (HasEntered)
            {
                if (m_paintings[m_currentlySelectedPainting].IsSelected)
                {
                    m_paintings[m_currentlySelectedPainting].DownPressed();
                }
                else if (m_tutorialHighligted == false)
                {
                    m_paintings[m_currentlySelectedPainting].DeHighlight();
                    MiveFen.ManagerManager.GraphicsManager.PostProcessShaders.Insert(0, m_tutorial);
                    m_tutorialHighligted = true;
                    (Root2D.GetNodeObjectFromChildren("ArrowText", true) as MiveFen_TextNode).Text = "Paintings";
                    (Root2D.GetNodeObjectFromChildren("ArrowImage", true) as MiveFen_2D_Object).Rotation = new Vector3(0, 0, 90);
                    (Root2D.GetNodeObjectFromChildren("ArrowDirText", true) as MiveFen_TextNode).ShouldDraw = false;
                    (Root2D.GetNodeObjectFromChildren("ArrowRight", true) as MiveFen_2D_Object).ShouldDraw = false;
                    (Root2D.GetNodeObjectFromChildren("ArrowLeft", true) as MiveFen_2D_Object).ShouldDraw = false;
                }
            }
        }

        /// <summary>
        /// Acts only when a painting is open. The press closes it through the painting, and the
        /// hints return to the gallery set ("Tutorial", arrow icon, "Switch painting").
        /// </summary>
        public virtual void BackPressed()
        {
            if (HasEntered)
            {
                if (m_paintings[m_currentlySelectedPainting].IsSelected)
                {
                    m_paintings[m_currentlySelectedPainting].BackPressed();
                    (Root2D.GetNodeObjectFromChildren("ArrowText", true) as MiveFen_TextNode).Text = "Tutorial";
                    (Root2D.GetNodeObjectFromChildren("ArrowImage", true) as MiveFen_2D_Object).Rotation = new Vector3(0, 0, -90);
                    (Root2D.GetNodeObjectFromChildren("ArrowImage", true) as MiveFen_2D_Object).Sprite.ChangeAnimation("BASE");
                    (Root2D.GetNodeObjectFromChildren("ArrowDirText", true) as MiveFen_TextNode).ShouldDraw = true;
                    (Root2D.GetNodeObjectFromChildren("ArrowDirText", true) as MiveFen_TextNode).Text = "Switch painting";
                    (Root2D.GetNodeObjectFromChildren("ArrowRight", true) as MiveFen_2D_Object).ShouldDraw = true;
                    (Root2D.GetNodeObjectFromChildren("ArrowLeft", true) as MiveFen_2D_Object).ShouldDraw = true;
                }
            }
        }

        /// <summary>
        /// Stops at the last painting. Shifting the target 1000 units left brings the next
        /// painting, placed 1000 further right, into the same screen spot.
        /// </summary>
        public virtual void MoveToNextPainting()
        {
            if (HasEntered)
            {
                if (m_currentlySelectedPainting + 1 != m_paintings.Count)
                {
                    m_paintings[m_currentlySelectedPainting].DeHighlight();
                    m_currentlySelectedPainting++;
                    m_paintings[m_currentlySelectedPainting].Highlight();
                    m_paintingNodeTarget -= new Vector3(1000, 0, 0);
                }
            }
        }

        /// <summary>
        /// Stops at index 0. Shifting the target 1000 units right brings the previous painting back
        /// into view.
        /// </summary>
        public virtual void MoveToPreviousPainting()
        {
            if (HasEntered)
            {
                if (m_currentlySelectedPainting - 1 != -1)
                {
                    m_paintings[m_currentlySelectedPainting].DeHighlight();
                    m_currentlySelectedPainting--;
                    m_paintings[m_currentlySelectedPainting].Highlight();
                    m_paintingNodeTarget += new Vector3(1000, 0, 0);
                }
            }
        }

        /// <summary>
        /// A dialog such as the trial notice removes the highlight, so it is restored when the
        /// modal hands control back.
        /// </summary>
        public override void ReEnterFromModal()
        {
            m_paintings[m_currentlySelectedPainting].Highlight();
            base.ReEnterFromModal();
        }
        #endregion

    }
}
