/*
 * A credits level. Over six calls, SequenceLoad builds a floor, two walls, the start, the goal and
 * the background. Update then runs a timed script that changes the heading text and drops name
 * images from above the screen. After that it adds three beacons, and once ProgressionCounter
 * reaches 3 it places the goal. Both methods share m_stateIndex, and clearing the level loads
 * scene 1.
 */
using System.Xml.Schema;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;
using MiveFen.Graphics;
using MiveFen.PlayerUtils;
using MiveFen;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;

namespace ChangeOfColor
{
    public class Credits : LevelScene
    {
        #region sequence loading
        /// <summary>
        /// Seconds since the last script step in Update; each step resets it to 0, so every
        /// threshold counts from the previous step.
        /// </summary>
        double m_counter;
        /// <summary>
        /// Step index shared by SequenceLoad and Update; the reset to 0 at the end of loading is
        /// what lets the credits script start at its first step.
        /// </summary>
        int m_stateIndex;

        /// <summary>
        /// Heading whose text changes at each title step of the script and which is hidden when the
        /// beacons appear.
        /// </summary>
        MiveFen_TextNode m_text;
        #endregion
        // Methods
        #region base scene

        public override void Init()
        {
            // Set before the font is loaded below and before base.Init; SequenceLoad and
            // CreateNameObject also load their assets from it.
            ContentName = "Content";

            m_text = new MiveFen_TextNode("Credits", ContentName, "Fonts/MenuFont", 0, 0);
            m_text.Position = new Vector3(400, 150, 0);
            m_text.Color = Color.Black;
            m_text.Depth2D = 0.7f;
            this.GraphicsNode.AddNodeObjectToChildren(m_text);

            // The bounds run from -2000 to 3000, far past the viewport; the name objects start at
            // negative y, above the top of the screen.
            this.UpperBounds = -2000;
            this.LowerBounds = 3000;


            base.Init();

            InactivityController.Enabled = false;
        }

        public override void AfterRemove()
        {
            // Cleared on removal; Init sets it again when the scene is next started.
            ContentName = string.Empty;
            base.AfterRemove();
        }

        /// <summary>
        /// Builds the level one piece per call. Each call runs the case for m_stateIndex, advances
        /// the index and returns false. Case 5 adds the background, resets the index to 0 and
        /// returns true, so six calls complete loading. An index outside 0–5 returns false without
        /// advancing.
        /// </summary>
        public override bool SequenceLoad()
        {
            int width = ManagerManager.GameManager.GraphicsDevice.Viewport.Width;
            int height = ManagerManager.GameManager.GraphicsDevice.Viewport.Height;

            switch (m_stateIndex)
            {
                case 0:
                    // The room matches the viewport, so the floor and walls below line up with the
                    // screen edges.
                    this.Room = new Rectangle(0, 0, width, height);

                    BaseObject bottom = new BaseObject();
                    bottom.SetupBaseSprite();
                    bottom.Sprite.Width = width;
                    // The floor is a tenth of the screen height. For example, 800x600 gives an
                    // 800x60 floor centred at (400, 600), so only its upper half shows on screen.
                    bottom.Sprite.Height = (int)(height * 0.1f);
                    bottom.InitAsRectangle(Physics, width, height * 0.1f, 1);
                    bottom.Body.Rotation = 0;
                    // Static bodies that ignore gravity stay fixed while the dynamic objects land
                    // on and bounce off them.
                    bottom.Body.IgnoreGravity = true;
                    bottom.Body.IsStatic = true;
                    bottom.Body.Position = new Vector2(width * 0.5f, height);
                    bottom.Geomatry.FrictionCoefficient = 1;
                    bottom.SplashShader = new SplashShader(bottom.Sprite);
                    LevelItemNode.AddNodeObjectToChildren(bottom);

                    m_stateIndex++;
                    break;

                case 1:

                    BaseObject left = new BaseObject();
                    left.SetupBaseSprite();
                    left.Sprite.Width = (int)(width * 0.1f);
                    left.Sprite.Height = height;
                    left.InitAsRectangle(Physics, width * 0.1f, height, 1);
                    left.Body.Rotation = 0;
                    left.Body.IgnoreGravity = true;
                    left.Body.IsStatic = true;
                    // The left wall is centred on x = 0, so half of its width lies off-screen.
                    left.Body.Position = new Vector2(0, height * 0.5f);
                    left.SplashShader = new SplashShader(left.Sprite);
                    left.Geomatry.FrictionCoefficient = 1;
                    LevelItemNode.AddNodeObjectToChildren(left);

                    m_stateIndex++;
                    break;

                case 2:

                    BaseObject right = new BaseObject();
                    right.SetupBaseSprite();
                    right.Sprite.Width = (int)(width * 0.1f);
                    right.Sprite.Height = height;
                    right.InitAsRectangle(Physics, width * 0.1f, height, 1);
                    right.Body.Rotation = 0;
                    right.Body.IgnoreGravity = true;
                    right.Body.IsStatic = true;
                    // The right wall is centred on x = width, mirroring the left wall.
                    right.Body.Position = new Vector2(width, height * 0.5f);
                    right.SplashShader = new SplashShader(right.Sprite);
                    right.Geomatry.FrictionCoefficient = 1;
                    LevelItemNode.AddNodeObjectToChildren(right);

                    m_stateIndex++;
                    break;

                case 3:

                    this.Start = CreateStart();
                    this.Start.Position = new Vector3(400, 500, 0);

                    m_stateIndex++;
                    break;

                case 4:

                    this.Goal = CreateGoal();
                    // The goal is created and set up while loading but is only added to the level
                    // and spawned by script step 12 in Update.
                    this.Goal.SetupGoal(ContentName, false);

                    m_stateIndex++;
                    break;

                case 5:

                    this.Background = new Background(ContentName, "Textures/Names/thanks");
                    this.Background.SetupBackground();
                    this.GraphicsNode.AddNodeObjectToChildren(this.Background, "BACKGROUND");

                    // Reset so Update's credits script begins at step 0.
                    m_stateIndex = 0;


                    return true;
            }


            return false;
        }

        /// <summary>
        /// Makes one credit-name object from an image asset and sizes the sprite to the sprite
        /// sheet. It then gives the object a kinematic physics body at pos and adds it to the level
        /// items. Update passes negative y, so names begin above the visible area.
        /// </summary>
        void CreateNameObject(string asset, Vector2 pos)
        {
            BaseObject name = new BaseObject();
            Animation animation = new Animation();
            animation.SetupAnimation(ContentName, asset);
            name.Sprite.AddAnimation("NAME", animation);
            name.Sprite.ChangeAnimation("NAME");
            // Width and height come from the sprite sheet of the animation just selected, so the
            // image keeps its own size.
            name.Sprite.Width = name.Sprite.CurrentAnimation.SpriteSheet.Width;
            name.Sprite.Height = name.Sprite.CurrentAnimation.SpriteSheet.Height;
            name.InitAsCustomShape(Physics, MiveFen_Physics2D.BodyType.Kinematic, 1, 1, 2, false);
            name.Body.Position = pos;
            name.Geomatry.FrictionCoefficient = 0.8f;
            name.SplashShader = new SplashShader(name.Sprite);
            this.LevelItemNode.AddNodeObjectToChildren(name);
        }

        /// <summary>
        /// Uses the base character but switches IsMortal off for this scene.
        /// </summary>
        public override Alex CreateAlex()
        {
            Alex alex = base.CreateAlex();
            alex.IsMortal = false;

            return alex;
        }

        /// <summary>
        /// Runs the credits script. Time gathers in m_counter, and each case waits for its
        /// threshold, resets the counter, moves to the next step and performs one action. Title
        /// changes wait 4 s and name drops wait 1 s. Step 8 waits 3 s to add one more name under
        /// the same heading, and step 11 waits 8 s before adding the beacons.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            m_counter += gameTime.ElapsedGameTime.TotalSeconds;

            switch (m_stateIndex)
            {
                case 0:
                    // Example: the first title appears 4 s after the script starts, and its name
                    // drops 1 s later, at 5 s.
                    if (m_counter > 4)
                    {
                        m_counter = 0;
                        m_stateIndex++;
                        m_text.Text = "Idea/Design/Programming";
                    }
                    break;

                case 1:
                    if (m_counter > 1)
                    {
                        m_counter = 0;
                        m_stateIndex++;

                        CreateNameObject("Textures/Names/member.one", new Vector2(400, -300));
                    }
                    break;

                case 2:
                    if (m_counter > 4)
                    {
                        m_counter = 0;
                        m_stateIndex++;
                        m_text.Text = "Character animation";
                    }
                    break;

                case 3:
                    if (m_counter > 1)
                    {
                        m_counter = 0;
                        m_stateIndex++;

                        CreateNameObject("Textures/Names/member.two", new Vector2(400, -300));
                    }
                    break;

                case 4:
                    if (m_counter > 4)
                    {
                        m_counter = 0;
                        m_stateIndex++;
                        m_text.Text = "Art/Graphics/Additional animation";
                    }
                    break;

                case 5:
                    if (m_counter > 1)
                    {
                        m_counter = 0;
                        m_stateIndex++;

                        // Four names are dropped at once, spread from x 200 to 600 at alternating
                        // heights of -200 and -300.
                        CreateNameObject("Textures/Names/member.three", new Vector2(200, -200));
                        CreateNameObject("Textures/Names/member.four", new Vector2(300, -300));
                        CreateNameObject("Textures/Names/member.five", new Vector2(500, -200));
                        CreateNameObject("Textures/Names/member.six", new Vector2(600, -300));
                    }
                    break;

                case 6:
                    if (m_counter > 4)
                    {
                        m_counter = 0;
                        m_stateIndex++;
                        m_text.Text = "Music/Sound";
                    }
                    break;

                case 7:
                    if (m_counter > 1)
                    {
                        m_counter = 0;
                        m_stateIndex++;

                        CreateNameObject("Textures/Names/member.seven", new Vector2(200, -300));
                        CreateNameObject("Textures/Names/member.eight", new Vector2(600, -300));
                    }
                    break;
                case 8:

                    // Adds a further name under the same heading without changing the text.
                    if (m_counter > 3)
                    {
                        m_counter = 0;
                        m_stateIndex++;

                        CreateNameObject("Textures/Names/audio.partner", new Vector2(400, -300));
                    }
                    break;

                case 9:
                    if (m_counter > 4)
                    {
                        m_counter = 0;
                        m_stateIndex++;
                        m_text.Text = "Special thanks to";
                    }
                    break;

                case 10:
                    if (m_counter > 1)
                    {
                        m_counter = 0;
                        m_stateIndex++;

                        CreateNameObject("Textures/Names/farseer_mini", new Vector2(300, -300));
                        CreateNameObject("Textures/Names/bth_mini", new Vector2(500, -300));
                        CreateNameObject("Textures/Names/member.nine", new Vector2(400, -500));
                    }
                    break;
                case 11:
                    if (m_counter > 8)
                    {
                        // The heading is hidden once the beacons take over the screen.
                        m_text.ShouldDraw = false;

                        // Three beacons are added under their own names at (100, 400), (400, 300)
                        // and (700, 400).
                        BaseObject rb = CreateBeacon("BEACON_RED");
                        rb.Body.Position = new Vector2(100, 400);
                        this.LevelItemNode.AddNodeObjectToChildren(rb, "BEACON_RED");

                        BaseObject bb = CreateBeacon("BEACON_BLUE");
                        bb.Body.Position = new Vector2(400, 300);
                        this.LevelItemNode.AddNodeObjectToChildren(bb, "BEACON_BLUE");

                        BaseObject gb = CreateBeacon("BEACON_GREEN");
                        gb.Body.Position = new Vector2(700, 400);
                        this.LevelItemNode.AddNodeObjectToChildren(gb, "BEACON_GREEN");

                        m_counter = 0;
                        m_stateIndex++;
                    }
                    break;

                case 12:
                    // Checked every frame with no time limit. The goal is placed only when
                    // ProgressionCounter equals 3; the index then moves to 13, which no case
                    // handles, so this happens once.
                    if (this.ProgressionCounter == 3)
                    {
                        // The goal created in SequenceLoad joins the level only now and is then
                        // moved to the centre of the room.
                        this.LevelItemNode.AddNodeObjectToChildren(this.Goal);
                        this.Goal.SpawnGoal();
                        this.Goal.Body.Position = new Vector2(400, 400);

                        m_stateIndex++;
                    }
                    break;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Replaces the base behaviour and loads scene 1. If the handler is not a SceneHandler, the
        /// as-cast yields null and the call throws NullReferenceException.
        /// </summary>
        public override void LevelCleared()
        {
            (ManagerManager.GameManager.SceneHandler as SceneHandler).LoadScene(1);
        }


        #endregion
    }


}
