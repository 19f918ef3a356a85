/*
 * Runs one playable level scene on a Farseer physics simulator and a tree of scene nodes. Init
 * builds the simulator and its inactivity controller and creates the sorting nodes. SetupWorld or
 * the factory methods then fill the world. Update advances the game timer and the physics each
 * frame, while Start, Beacon and Goal objects call back into BeaconHit and GoalReached. Those
 * calls drive the progression counter, the goal spawn and the exit sequence that ends in
 * LevelCleared. Entry and exit transitions share one colour post-process shader, whose Timer is
 * raised by FadeIn and lowered by FadeOut.
 */
using System;
using System.Collections.Generic;

using MiveFen;
using MiveFen.Graphics;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;

using MiveFen_Physics2D;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;

namespace ChangeOfColor
{
    public class LevelScene : BaseScene
    {
        /// <summary>
        /// Seconds of play in this level, added up in Update only while the scene is not exiting.
        /// </summary>
        public float GameTimer
        {
            get { return m_gameTimer; }
        }
        /// <summary>
        /// Total of all balls thrown; BallThrown raises it for every colour, including colours that
        /// have no counter of their own.
        /// </summary>
        public int NrOfThrownBalls
        {
            get { return m_nrOfThrownBalls; }
            set { m_nrOfThrownBalls = value; }
        }
        public int NrOfRedThrown
        {
            get { return m_nrOfRedThrown; }
            set {  m_nrOfRedThrown = value;}
        }
        public int NrOfBlueThrown
        {
            get { return m_nrOfBlueThrown; }
            set { m_nrOfBlueThrown = value; }
        }

        public int NrOfGreenThrown
        {
            get { return m_nrOfGreenThrown; }
            set { m_nrOfGreenThrown = value; }
        }

        public int NrOfYellowThrown
        {
            get { return m_nrOfYellowThrown; }
            set { m_nrOfYellowThrown = value; }
        }

        /// <summary>
        /// Number of beacon hits so far, as counted by BeaconHit; the goal spawns when it reaches
        /// 3.
        /// </summary>
        public int ProgressionCounter
        {
            get { return m_progressionCounter; }
            set { m_progressionCounter = value; }
        }

        public int NrOfBlackThrown
        {
            get { return m_nrOfBlackThrown; }
            set { m_nrOfBlackThrown = value; }
        }

        public List<MentalBinder> MentalBinders
        {
            get { return m_mentalBinders; }
        }
        public MiveFen_Node WorldNode
        {
            get { return m_worldNode; }
        }
        public MiveFen_Node BallNode
        {
            get { return m_ballNode; }
        }
        public MiveFen_Node LevelItemNode
        {
            get { return m_levelItemNode; }
        }
        public MiveFen_Node GraphicsNode
        {
            get { return m_graphicsNode; }
        }
        public float UpperBounds
        {
            get { return m_upperBounds; }
            set { m_upperBounds = value; }
        }
        public float LowerBounds
        {
            get { return m_lowerBounds; }
            set { m_lowerBounds = value; }
        }

        public PhysicsSimulator Physics
        {
            get
            {
                return m_physics;
            }
            set
            {
                m_physics = value;
            }
        }
        public InactivityController InactivityController
        {
            get
            {
                return m_inactivityController;
            }
            set
            {
                m_inactivityController = value;
            }
        }
        /// <summary>
        /// Scales Gravity before it is passed to the simulator, so the simulator gets Gravity times
        /// this value. For example, gravity (0, 900) with a coefficient of 0.5 gives the simulator
        /// (0, 450). The setter writes to m_physics, so Init must have run first.
        /// </summary>
        public virtual float GravityCoefficient
        {
            get
            {
                return m_gravityCoefficient;
            }
            set
            {
                m_gravityCoefficient = value;
                m_physics.Gravity = m_gravity * m_gravityCoefficient;
            }
        }
        /// <summary>
        /// Base gravity vector. The value the simulator uses is always this times
        /// GravityCoefficient. Both backing fields start at zero, so until one of these setters
        /// runs, the simulator keeps the (0, 900) it was built with in Init.
        /// </summary>
        public virtual Vector2 Gravity
        {
            get
            {
                return m_gravity;
            }
            set
            {
                m_gravity = value;
                m_physics.Gravity = m_gravity * m_gravityCoefficient;
            }
        }
        public Alex Alex
        {
            get { return m_alex; }
        }
        /// <summary>
        /// Setting the room also pushes it to the current 2D camera, which is cast to Camera; the
        /// camera's room is only updated through this setter.
        /// </summary>
        public virtual Rectangle Room
        {
            get
            {
                return m_room;
            }
            set
            {
                m_room = value;
                (ManagerManager.CameraManager.Current2DCamera as Camera).Room = value;
            }

        }

        public List<Binder> Binders
        {
            get
            {
                return m_binders;
            }
            set
            {
                m_binders = value;
            }
        }

        /// <summary>
        /// Flag for whether out-of-bounds checks should run; this class only stores it.
        /// </summary>
        public bool CheckOutOfBound
        {
            get
            {
                return m_checkOutOfBound;
            }
            set
            {
                m_checkOutOfBound = value;
            }
        }

        public Background Background
        {
            get { return m_background; }
            set { m_background = value; }
        }
        public float StartToGoalLength
        {
            get { return m_startToGoalLength; }
            set { m_startToGoalLength = value; }
        }

        public Start Start
        {
            get { return m_start; }
            set { m_start = value; }
        }

        public Goal Goal
        {
            get { return m_goal; }
            set { m_goal = value; }
        }
        public bool IsExiting
        {
            get { return m_exiting; }
            set { m_exiting = value; }
        }
        /// <summary>
        /// Binder that ApplyBinder is currently building. It is replaced by a fresh instance each
        /// time one is finished, so it never points at a binder already in m_mentalBinders.
        /// </summary>
        MentalBinder m_mental = new MentalBinder();
        List<MentalBinder> m_mentalBinders = new List<MentalBinder>();
        LevelClearedModal m_clearModal = new LevelClearedModal();

        PhysicsSimulator m_physics;
        InactivityController m_inactivityController;

        MiveFen_Node m_worldNode = new MiveFen_Node();
        MiveFen_Node m_ballNode = new MiveFen_Node();
        MiveFen_Node m_levelItemNode = new MiveFen_Node();
        MiveFen_Node m_graphicsNode = new MiveFen_Node();

        int m_progressionCounter = 0;
        Alex m_alex;
        float m_timer = 0;
        float m_gameTimer = 0;
        float m_upperBounds = 0;
        /// <summary>
        /// Read from the viewport when the scene is constructed, so the game manager and its
        /// graphics device must exist before a LevelScene is created.
        /// </summary>
        float m_lowerBounds = ManagerManager.GameManager.GraphicsDevice.Viewport.Height;

        float m_gravityCoefficient = 0;

        bool m_checkOutOfBound = true;
        bool m_exiting = false;
        Background m_background;
        float m_startToGoalLength;
        Vector2 m_gravity = Vector2.Zero;
        Rectangle m_room = Rectangle.Empty;
        Start m_start;
        Goal m_goal;
        List<Binder> m_binders = new List<Binder>();
        /// <summary>
        /// Post-process shader used for both entry and exit transitions. m_shaderAdded tracks
        /// whether it is currently in the graphics manager's list, so it is inserted only once per
        /// transition.
        /// </summary>
        ColorByValuePostProcess m_shader = new ColorByValuePostProcess();
        bool m_shaderAdded = false;

        int m_nrOfThrownBalls = 0;
        int m_nrOfRedThrown = 0;
        int m_nrOfBlueThrown = 0;
        int m_nrOfGreenThrown = 0;
        int m_nrOfYellowThrown = 0;
        int m_nrOfBlackThrown = 0;

        /// <summary>
        /// Prepares the simulation and node tree. The simulator starts with downward gravity of 900
        /// and is disabled until CreateAlex turns it on. MaxContactsToDetect is a static setting,
        /// so it applies to every simulator, not only this one.
        /// </summary>
        public override void Init()
        {
            PlayerState = PlayerStates.GAME;
            m_physics = new PhysicsSimulator(Vector2.UnitY * 900);
            m_physics.BiasFactor = 0.7f;
            m_physics.Enabled = false;
            PhysicsSimulator.MaxContactsToDetect = 5;
            // The inactivity controller can switch off bodies that stay idle. The explosion and
            // implosion methods re-enable such bodies by clearing IdleTime.
            m_inactivityController = new InactivityController(m_physics);
            m_inactivityController.ActivationDistance = 150;
            m_inactivityController.MaxIdleTime = 50;
            m_inactivityController.Enabled = true;
            m_physics.Add(m_inactivityController);

            // The loaded effects are discarded here; these calls only load the wave shaders ahead
            // of the pressure and implosion waves created later.
            ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/PressureWave");
            ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/ImplosionWave");
            // The camera is given the world node before SetupSortingNodes attaches that node under
            // Root2D.
            ManagerManager.CameraManager.Current2DCamera.WorldNode = WorldNode;
            SetupSortingNodes();
        }
        int m_implosionCount = 0;
        /// <summary>
        /// Counts implosions triggered by ApplyImplosionEffect; nothing in this class reads it.
        /// </summary>
        public virtual void SetupGui()
        {
            // Both rows of buttons sit at 5% of the viewport height, for example 36 pixels on a
            // 720-pixel-high screen. Horizontal positions are fractions of the width: back arrow
            // at 35%, "Restart" at 43%, "Menu" at 55% and forward arrow at 63%.
            float height = ManagerManager.GameManager.GraphicsDevice.Viewport.Height*0.05f;

            MiveFen_2D_Object backButton = new MiveFen_2D_Object();
            backButton.Sprite = new MiveFen_Sprite(0, 0, 30, 30);
            Animation newAnim = new Animation();
            newAnim.SetupAnimation(ContentName, @"Textures/MenuItems/backButton");
            backButton.Sprite.AddAnimation("BASE", newAnim);
            backButton.Sprite.ChangeAnimation("BASE");
            backButton.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width*0.35f, height,0 );
            base.Root2D.AddNodeObjectToChildren(backButton);
            MiveFen_TextNode text = new MiveFen_TextNode("Restart", ContentName, @"Fonts/MenuFont_Small", (int)(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.1f), 0);
            text.Color = Color.Black;
            text.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.43f, height, 0);
            base.Root2D.AddNodeObjectToChildren(text);

            MiveFen_2D_Object forwardButton = new MiveFen_2D_Object();
            forwardButton.Sprite = new MiveFen_Sprite(0, 0, 30, 30);
            // The forward button reuses the back button's animation and is turned by 180 around Z
            // instead of using a separate texture.
            forwardButton.Sprite.AddAnimation("BASE", newAnim);
            forwardButton.Sprite.ChangeAnimation("BASE");
            forwardButton.Rotation = new Vector3(0, 0, 180);
            forwardButton.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.63f, height, 0);
            base.Root2D.AddNodeObjectToChildren(forwardButton);
            MiveFen_TextNode text2 = new MiveFen_TextNode("Menu", ContentName, @"Fonts/MenuFont_Small", (int)(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.1f), 0);
            text2.Color = Color.Black;
            text2.Position = new Vector3(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.55f, height, 0);
            base.Root2D.AddNodeObjectToChildren(text2);
        }

        /// <summary>
        /// Setup runs on the first call of a transition, while m_shaderAdded is false. That setup
        /// switches to level music, resets the music stage to 0, inserts the shader at the front of
        /// the post-process list and builds the GUI. When the base transition reports completion,
        /// the shader is removed and the flag cleared, so the next EnterSequence or ExitSequence
        /// inserts it again and this setup, including SetupGui, runs again.
        /// </summary>
        public override bool EnterSequence(GameTime gameTime)
        {
            if (!m_shaderAdded)
            {
                ((ChangeOfColor_Game)ManagerManager.GameManager).ChangeMusicState(MusicState.LEVEL);
                ManagerManager.GraphicsManager.PostProcessShaders.Insert(0, m_shader);
                m_shaderAdded = true;
                ((ChangeOfColor_Game)ManagerManager.GameManager).DesiredMusicStage = 0;
                SetupGui();
            }
           if (base.EnterSequence(gameTime)) {
               ((ChangeOfColor_Game)ManagerManager.GameManager).ChangePlayerState(PlayerState);
               Player pl = (Player)ManagerManager.GameManager.Players[((ChangeOfColor_Game)ManagerManager.GameManager).ActivePlayerGameIndex];
               ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_shader);
               m_shaderAdded = false;
               return true;
           }
          
           return false;
        }
        /// <summary>
        /// Same insert-once guard as EnterSequence, without the music or GUI setup; the shader
        /// leaves the list as soon as the base exit sequence reports it is done.
        /// </summary>
        public override bool ExitSequence(GameTime gameTime)
        {
            if (!m_shaderAdded)
            {
                ManagerManager.GraphicsManager.PostProcessShaders.Insert(0, m_shader);
                m_shaderAdded = true;
            }
            if (base.ExitSequence(gameTime))
            {
                ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_shader);
                m_shaderAdded = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises the shader timer by the frame time and reports completion once it passes 1,
        /// clamping it to exactly 1. At 60 frames per second this takes about 61 frames.
        /// </summary>
        public override bool FadeIn(GameTime gameTime)
        {
            m_shader.Timer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (m_shader.Timer > 1)
            {
                m_shader.Timer = 1;
                return true;
            }
            return false;
           
        }
        /// <summary>
        /// Mirror of FadeIn: lowers the timer and reports completion once it drops below 0,
        /// clamping it to 0.
        /// </summary>
        public override bool FadeOut(GameTime gameTime)
        {
            m_shader.Timer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (m_shader.Timer < 0)
            {
                m_shader.Timer = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the tree Root2D then WORLD (holding BALLS, ITEMS and GRAPHICS) then GUI. The
        /// lookup and force methods below only search ITEMS and BALLS, so objects must be added to
        /// the right child to be found or pushed.
        /// </summary>
        public virtual void SetupSortingNodes()
        {
            base.Root2D.AddNodeObjectToChildren(m_worldNode, "WORLD");
                m_worldNode.AddNodeObjectToChildren(m_ballNode, "BALLS");
                m_worldNode.AddNodeObjectToChildren(m_levelItemNode, "ITEMS");
                m_worldNode.AddNodeObjectToChildren(m_graphicsNode, "GRAPHICS");
            base.Root2D.AddNodeObjectToChildren(new MiveFen_Node(), "GUI");
        }
        /// <summary>
        /// Builds a test room of four static, gravity-free boxes, each 10% of the screen thick and
        /// centred on a screen edge, so half of each box lies off-screen. On an 800x600 viewport
        /// the floor is 800x60 centred at (400, 600) and covers y 570 to 630. Ten boxes and then
        /// ten balls are added at random positions.
        /// </summary>
        public virtual void SetupWorld()
        {

            int width = ManagerManager.GameManager.GraphicsDevice.Viewport.Width;
            int height = ManagerManager.GameManager.GraphicsDevice.Viewport.Height;

            BaseObject ObjectLevel1 = new BaseObject();
            ObjectLevel1.SetupBaseSprite();
            ObjectLevel1.Sprite.Width = width;
            ObjectLevel1.Sprite.Height = (int)(height * 0.1f);
            ObjectLevel1.InitAsRectangle(m_physics, width, (height * 0.1f), 1);
            ObjectLevel1.Body.Rotation = 0;
            ObjectLevel1.Body.IgnoreGravity = true;
            ObjectLevel1.Body.IsStatic = true;
            ObjectLevel1.Body.Position = new Vector2(width * 0.5f, height);
            ObjectLevel1.Geomatry.FrictionCoefficient = 1;
            m_levelItemNode.AddNodeObjectToChildren(ObjectLevel1);

            BaseObject ObjectLevel2 = new BaseObject();
            ObjectLevel2.SetupBaseSprite();
            ObjectLevel2.Sprite.Width = width;
            ObjectLevel2.Sprite.Height = (int)(height * 0.1f);
            ObjectLevel2.InitAsRectangle(m_physics, width, (height * 0.1f), 1);
            ObjectLevel2.Body.Rotation = 0;
            ObjectLevel2.Body.IgnoreGravity = true;
            ObjectLevel2.Body.IsStatic = true;
            ObjectLevel2.Body.Position = new Vector2(width * 0.5f, 0);
            ObjectLevel2.Geomatry.FrictionCoefficient = 1;
            m_levelItemNode.AddNodeObjectToChildren(ObjectLevel2);

            BaseObject ObjectLevel3 = new BaseObject();
            ObjectLevel3.SetupBaseSprite();
            ObjectLevel3.Sprite.Width = (int)(width * 0.1f);
            ObjectLevel3.Sprite.Height = height;
            ObjectLevel3.InitAsRectangle(m_physics, (width*0.1f),height, 1);
            ObjectLevel3.Body.Rotation = 0;
            ObjectLevel3.Body.IgnoreGravity = true;
            ObjectLevel3.Body.IsStatic = true;
            ObjectLevel3.Body.Position = new Vector2(0, height * 0.5f);
            ObjectLevel3.Geomatry.FrictionCoefficient = 1;
            m_levelItemNode.AddNodeObjectToChildren(ObjectLevel3);

            BaseObject ObjectLevel4 = new BaseObject();
            ObjectLevel4.SetupBaseSprite();
            ObjectLevel4.Sprite.Width = (int)(width * 0.1f);
            ObjectLevel4.Sprite.Height = height;
            ObjectLevel4.InitAsRectangle(m_physics, (width * 0.1f), height, 1);
            ObjectLevel4.Body.Rotation = 0;
            ObjectLevel4.Body.IgnoreGravity = true;
            ObjectLevel4.Body.IsStatic = true;
            ObjectLevel4.Body.Position = new Vector2(width, height * 0.5f);
            ObjectLevel4.Geomatry.FrictionCoefficient = 1;
            m_levelItemNode.AddNodeObjectToChildren(ObjectLevel4);

            for (int i = 0; i < 10; i++)
            {
                CreateObject("RECTANGLE");
            }
            for (int i = 0; i < 10; i++)
            {
                CreateObject("CIRCLE");
            }
        }
        /// <summary>
        /// Per-frame order: open the settings modal while the platform guide is visible, then open
        /// a message box if the active player's gamepad is disconnected and that player is not on
        /// the keyboard. After that comes either the exit animation or the game timer, then a
        /// physics step, then the base update. The two modal checks run every frame while their
        /// condition holds.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (ManagerManager.UsesGamerServices && Guide.IsVisible) {
                    (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode
                    (new SettingsModal());      
            }

            if (!GamePad.GetState(((ChangeOfColor_Game)ManagerManager.GameManager).GetActivePlayer().PlayerIndex).IsConnected && !((ChangeOfColor_Game)ManagerManager.GameManager).Players[((ChangeOfColor_Game)ManagerManager.GameManager).ActivePlayerGameIndex].IsKeyboardControlled)
            {

                List<string> messages = new List<string>();
                List<string> texture = new List<string>();
                messages.Add("Controller disconnected! \r\n Please reconnect the controller");
                texture.Add("DISSAPOINTED");
                TutorialMessageBox t = new TutorialMessageBox(messages,texture);
                (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode
                    (t);
            }
            
            // While exiting, the game timer is frozen. Once Exiting reports the two-second
            // sequence is over, the level is cleared a single time, because m_exiting is reset
            // right after.
            if (m_exiting) {
                if (Exiting(gameTime))
                {
                    LevelCleared();
                    m_exiting = false;
                }
            }
            else
            {
                m_gameTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            // The simulator is stepped every frame, but it does nothing while disabled, which is
            // the case before CreateAlex and after GoalReached.
            m_physics.Update((float)gameTime.ElapsedGameTime.TotalSeconds, (float)gameTime.ElapsedRealTime.TotalSeconds);
            base.Update(gameTime);
        }

        /// <summary>
        /// Fills the cleared modal with this scene's results, shows it, and updates it once with an
        /// empty GameTime. It then records the clear in the profile and loads scene 1.
        /// </summary>
        public virtual void LevelCleared()
        {
            m_clearModal.SetupToScene(this);
            (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode
                    (m_clearModal);
            m_clearModal.Update(new GameTime());
            Profile.LevelCleared(this);
            (ManagerManager.GameManager.SceneHandler as SceneHandler).LoadScene(1); 
        }

        /// <summary>
        /// Each hit passes the current counter to the cue before incrementing, so the first three
        /// hits play with values 0, 1 and 2. The music stage follows the counter. Only the hit that
        /// makes the counter exactly 3 spawns the goal; later hits raise the counter further
        /// without spawning it again.
        /// </summary>
        public virtual void BeaconHit(Beacon beacon) {
            Background.SetDesiredColor(beacon.Color, 1, beacon.GlobalMatrix.Translation);
            Cue cue = ManagerManager.SoundManager.GetCue("BeaconHit");
            cue.SetVariable("BeaconHit", m_progressionCounter);
            cue.Play();
            m_progressionCounter++;
            ((ChangeOfColor_Game)ManagerManager.GameManager).DesiredMusicStage = m_progressionCounter;
            if (m_progressionCounter == 3) {
                m_goal.SpawnGoal();
            }
        }
        public override void Draw2D()
        {
            base.Draw2D();
        }

        /// <summary>
        /// Creates the player object only once; later calls return the same instance. m_start must
        /// already be set, for example through CreateStart, because the spawn position is its X and
        /// Y. The body is disabled before Spawn, and the whole simulation is switched on here. The
        /// camera then targets the player and jumps straight to its position.
        /// </summary>
        public virtual Alex CreateAlex()
        {
            if (m_alex == null)
            {
                m_alex = new Alex();
                WorldNode.AddNodeObjectToChildren(m_alex);
                m_alex.InitAsCustomShape(m_physics);
                Vector3 pos = m_start.Position;
                m_alex.Body.Position = new Vector2(pos.X, pos.Y);
                m_alex.Body.Enabled = false;
                m_alex.Spawn();
                m_physics.Enabled = true;
                (ManagerManager.CameraManager.Current2DCamera as Camera).Target = m_alex;
                (ManagerManager.CameraManager.Current2DCamera as Camera).SetCameraPosition(m_alex.Body.Position);
                return m_alex;
            }
            return m_alex;
             
        }

        public virtual Start CreateStart()
        {
            m_start = new Start();
            return m_start;
        }
        public virtual Goal CreateGoal()
        {
            m_goal = new Goal();
            return m_goal;
        }

        /// <summary>
        /// Unrecognised type strings fall back to a red beacon, so a misspelled type still yields a
        /// beacon.
        /// </summary>
        public virtual BaseObject CreateBeacon(string type)
        {
            switch (type)
            {
                case "BEACON_RED":
                    Beacon b = new Beacon();
                        b.InitAsCustomShape(Physics, ContentName,Color.Red);
                        return b;
                case "BEACON_BLUE":
                    Beacon b2 = new Beacon();
                        b2.InitAsCustomShape(Physics, ContentName,Color.Blue);
                        return b2;
                case "BEACON_GREEN":
                    Beacon b3 = new Beacon();
                    b3.InitAsCustomShape(Physics, ContentName, Color.Green);
                    return b3;
                default:
                    Beacon b4 = new Beacon();
                    b4.InitAsCustomShape(Physics, ContentName, Color.Red);
                    return b4;
            }
        }

        /// <summary>
        /// Builds a ball ("CIRCLE", dynamic body) or a box ("RECTANGLE") at a random position
        /// roughly between 100 and 700 in X and 100 and 500 in Y. Any other string creates nothing.
        /// </summary>
        public void CreateObject(string type)
        {
            switch (type)
            {
                case "CIRCLE":
                    BaseObject circle = new BaseObject();
                    circle.SetupBaseSprite();
                    circle.Sprite.ChangeAnimation("BALL");
                    circle.InitAsCustomShape(m_physics, BodyType.Dynamic, 0.5f,0.5f, 3, false);
                    circle.Body.Position = new Vector2(ManagerManager.Random.Next(100,700),ManagerManager.Random.Next(100,500));
                    circle.Geomatry.FrictionCoefficient = 0.8f;
                    circle.SplashShader = new SplashShader(circle.Sprite);
                    m_levelItemNode.AddNodeObjectToChildren(circle);
                    break;
                case "RECTANGLE":
                    BaseObject rectangel = new BaseObject();
                    rectangel.SetupBaseSprite();
                    rectangel.Sprite.ChangeAnimation("BOX");
                    rectangel.InitAsCustomShape(m_physics, BodyType.Gear, 1, 1, 2, false);
                    rectangel.Body.Position = new Vector2(ManagerManager.Random.Next(100, 700), ManagerManager.Random.Next(100, 500));
                    rectangel.Geomatry.FrictionCoefficient = 0.8f;
                    rectangel.SplashShader = new SplashShader(rectangel.Sprite);
                    m_levelItemNode.AddNodeObjectToChildren(rectangel);
                    break;
                  }
        }

        public virtual void AddToBallNode(ColorBall ball)
        {
            m_ballNode.AddNodeObjectToChildren(ball);
        }
        /// <summary>
        /// Linear search of the ball node for the ball whose geometry is this exact Geom reference;
        /// returns null when no ball matches.
        /// </summary>
        public ColorBall GetBallWithGeom(Geom geom)
        {
            for (int i=0;i<m_ballNode.NrOfChildren;i++)
            {
                if (geom == (m_ballNode.GetNodeObjectFromChildrenAtIndex(i) as ColorBall).Geomatry)
                {
                    return m_ballNode.GetNodeObjectFromChildrenAtIndex(i) as ColorBall;
                }
            }
            return null;
        }
        /// <summary>
        /// Same reference search as GetBallWithGeom, over the level item node; returns null when no
        /// item matches.
        /// </summary>
        public BaseObject GetObjectWithGeom(Geom geom)
        {
            for (int i = 0; i < m_levelItemNode.NrOfChildren; i++)
            {
                if (geom == (m_levelItemNode.GetNodeObjectFromChildrenAtIndex(i) as BaseObject).Geomatry)
                {
                    return m_levelItemNode.GetNodeObjectFromChildrenAtIndex(i) as BaseObject;
                }
            }
            return null;
        }
        /// <summary>
        /// Pushes every level item within the given radius away from the centre. The force falls
        /// off linearly with distance: with a radius of 200 and an item 50 away, 50/200 = 0.25, so
        /// 1 - 0.25 = 0.75 of powerAtCenter is applied. Disabled items are re-enabled and their
        /// idle time reset so the force takes effect.
        /// </summary>
        public virtual void ApplyExplosionEvent(Vector2 position, float length, float powerAtCenter) {
            for (int i = 0; i < m_levelItemNode.NrOfChildren; i++)
            {
                BaseObject obj = m_levelItemNode.GetNodeObjectFromChildrenAtIndex(i) as BaseObject;
                Vector2 dir = obj.Geomatry.Position - position;
                float len = dir.Length();
                if (len <= length)
                {
                    len = len / length;
                    len = 1 - len;
                    dir.Normalize();
                    obj.Body.ApplyForceAtWorldPoint(dir*(len*powerAtCenter), position);
                    if (!obj.Body.Enabled)
                    {
                        obj.Body.IdleTime = 0;
                        obj.Body.Enabled = true;
                    }
                }
            }
            // The player gets the same falloff scaled down to 20%, and is not re-enabled if its
            // body is disabled.
            if (m_alex != null)
            {
                Vector2 dir = m_alex.Geomatry.Position - position;
                float len = dir.Length();
                if (len <= length)
                {
                    len = len / length;
                    len = 1 - len;
                    dir.Normalize();
                    m_alex.Body.ApplyForceAtWorldPoint(dir * (len * powerAtCenter)*0.2f, position);
                }
            }
            // The visual wave is placed in screen space by adding the camera world node's offset
            // to the world position. It grows at three times the radius per unit of time for up to
            // 0.2.
            MiveFen_PressureWave wave = new MiveFen_PressureWave();
            Vector3 worldPos = ManagerManager.CameraManager.Current2DCamera.WorldNode.Position;
            wave.AtPosition = position + new Vector2(worldPos.X, worldPos.Y);
            wave.MaxTime = 0.2f;
            wave.Size = length;
            wave.Speed = length * 3;
            wave.RippleLength = 0.8f;
            ManagerManager.GraphicsManager.PostProcessShaders.Insert(0, wave);
            
        }

        /// <summary>
        /// Same distance falloff as ApplyExplosionEvent, but the force is negated so items are
        /// pulled toward the centre. The player is not affected.
        /// </summary>
        public virtual void ApplyImplosionEffect(Vector2 position, float length, float powerAtCenter) {
            for (int i = 0; i < m_levelItemNode.NrOfChildren; i++)
            {
                BaseObject obj = m_levelItemNode.GetNodeObjectFromChildrenAtIndex(i) as BaseObject;
                Vector2 dir = obj.Geomatry.Position - position;
                float len = dir.Length();
                if (len <= length)
                {
                    len = len / length;
                    len = 1 - len;
                    dir.Normalize();
                    obj.Body.ApplyForceAtWorldPoint((dir * (len * powerAtCenter)*-1), position);
                    if (!obj.Body.Enabled)
                    {
                        obj.Body.IdleTime = 0;
                        obj.Body.Enabled = true;
                    }
                }
            }
            MiveFen_ImplosionWave wave = new MiveFen_ImplosionWave();
            Vector3 worldPos = ManagerManager.CameraManager.Current2DCamera.WorldNode.Position;
            wave.AtPosition = position + new Vector2(worldPos.X, worldPos.Y);
            wave.MaxTime = 0.3f;
            wave.Size =- length;
            wave.Speed = length*2;
            wave.RippleLength = 0.2f;
            ManagerManager.GraphicsManager.PostProcessShaders.Insert(0,wave);
            m_implosionCount++;
        }

        /// <summary>
        /// Passes the object and anchor to the binder under construction. Only when that binder
        /// reports Done is it attached under its first object, recorded, and replaced, so calls
        /// that leave it unfinished keep building the same binder.
        /// </summary>
        public void ApplyBinder(BaseObject obj, Vector2 anchorPoint)
        {
            m_mental.Attach(Physics, obj, anchorPoint);
            if (m_mental.Done)
            {
                m_mental.AttachObject1.AddNodeObjectToChildren(m_mental);
                m_mentalBinders.Add(m_mental);
                m_mental = null;
                m_mental = new MentalBinder();
            }
        }

        /// <summary>
        /// Flags every recorded binder for removal and empties the list. The release sound plays
        /// even when there were no binders.
        /// </summary>
        public void RemoveMentalBinders()
        {
            for (int i = 0; i < m_mentalBinders.Count; i++)
            {        
                    m_mentalBinders[i].Remove = true;
            }
            m_mentalBinders.Clear();
            ManagerManager.SoundManager.GetCue("Release").Play();
        }

        /// <summary>
        /// Flags and drops only the most recently finished binder; nothing happens, not even the
        /// sound, when the list is empty.
        /// </summary>
        public void RemoveLastBinder()
        {
            if (m_mentalBinders.Count != 0)
            {
                m_mentalBinders[m_mentalBinders.Count - 1].Remove = true;
                m_mentalBinders.Remove(m_mentalBinders[m_mentalBinders.Count - 1]);
                ManagerManager.SoundManager.GetCue("Release").Play();
            }
        }

        /// <summary>
        /// Guarded by m_exiting so the goal can only trigger once. The player is despawned, physics
        /// stopped and the camera released. The background turns black from the goal's position,
        /// and the beacon cue plays with 3, the value after the third hit.
        /// </summary>
        public virtual void GoalReached()
        {
            if (!m_exiting)
            {
                m_alex.DeSpawn();
                Physics.Enabled = false;
                m_exiting = true;
                Background.TriggerBlack(Goal.GlobalMatrix.Translation);
                (ManagerManager.CameraManager.Current2DCamera as Camera).Target = null;
                Cue cue = ManagerManager.SoundManager.GetCue("BeaconHit");
                cue.SetVariable("BeaconHit", 3);
                cue.Play();
            }
        }
        /// <summary>
        /// Driven from Update while exiting. It fades the player out over the first second, for
        /// example m_timer 0.25 gives alpha 255 x 0.75 = 191. It reports completion once more than
        /// two seconds have passed. m_timer is not reset here.
        /// </summary>
        public bool Exiting(GameTime gameTime)
        {
            m_timer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (m_timer < 1)
            {
                m_alex.Sprite.Alpha =(byte)(255 *(1 - m_timer));
            }
            else
            {
                m_alex.Sprite.Alpha = 0;
            }

            if (m_timer > 2) { 
                return true;
            }
            return false;
        }
        /// <summary>
        /// Every call raises the total. Only red, blue, yellow, green and black also have their own
        /// counter, so any other colour is counted in the total alone.
        /// </summary>
        public virtual void BallThrown(Color color) {
            m_nrOfThrownBalls++;
            if (color == Color.Red) {
                m_nrOfRedThrown++;
            }
            else if (color == Color.Blue)
            {
                m_nrOfBlueThrown++;
            }
            else if (color == Color.Yellow)
            {
                m_nrOfYellowThrown++;
            }
            else if (color == Color.Green)
            {
                m_nrOfGreenThrown++;
            }
            else if (color == Color.Black)
            {
                m_nrOfBlackThrown++;
            }
        }
   }
}
