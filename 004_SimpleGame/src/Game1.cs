/*
 * Holds the shared state of a partial XNA Game class for a table game in which a ball is shot at
 * two rows of five cups, with Farseer physics bodies for the ball, cue stick, walls, caps and
 * cups. Fonts, textures, sound cues, storage handles, per-player turn and score counters, and menu
 * and animation flags all live here as fields with their starting values. The physics simulator is
 * created with its gravity at field initialization, before the constructor runs. The constructor
 * then sets the back buffer size and content root and registers gamer services.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

using System.IO.Compression;
using EasyStorage;
#endregion

namespace SimpleGame {  // the namespace must be the same as the name of the project
    public partial class Game1 : Microsoft.Xna.Framework.Game {
        /// <summary>
        /// Sizes both textureFrame and numOfCapsPerLevel, so valid level indices into those arrays
        /// run from 0 to 14.
        /// </summary>
        private const int TOTALLEVELS = 15;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font, fontfinished, fontfinishedlarge, fonttimer, fonttimersmall, levelfont; // The object representing the font
        Rectangle backgroundRectangle;
        
        Texture2D Pingpongball2Texture;
        Texture2D cuestick2Texture;
        Texture2D finishedscreen, instruction, black, backgroundTexture, title, cup1backTexture, cup2backTexture, shotglassbackTexture, CapAnimation;
        Rectangle viewportRect;
        Texture2D cleardata1, T1, T2, background1, background2, background3, background4, level5, currentbackground, howtoplay1, howtoplay2, howtoplay3, howtoplay4, small1, small2, small3, small4, small5,
                level1, level2, level3, level4, buygame, clearall, showtrial1, drink1, drink2, arrow, bar, bar2, barback, nameback, smallcup, smallbeercup, powerbar,
                splashscreen, minimapOverlay, fananimation, locked, menuFrame, menuoverlay, lockimage, spin, spin2, spinoverlay, YButton, locked1, locked2;
        float X, Y;
        double tempX, tempY;
        bool showcredits,showtrial, clearscreen;
        float newX, newY;
        int tries,tries1,tries2,tries3,tries4,tries5;
        bool showerror;
        int countme, computerwait, timeit, playoktime;  // playoktime to see if there is a bounce in the play ok box
        bool fadingOut;
        byte opacity;
        int logotimer;
        // store previous power result in case player switches with computercontrolled ball in motion
        int powerlast1, powerlast2, powerlast3, powerlast4;
        /// <summary>
        /// Kept per player slot 1 to 4 alongside powerlast1 to powerlast4, so each player's last
        /// values can be restored independently.
        /// </summary>
        float lastYposition1, lastYposition2, lastYposition3, lastYposition4;
        float lastrotation1, lastrotation2, lastrotation3, lastrotation4;

        bool results;
        int playerwin,player1cups,player2cups,player3cups,player4cups,player1drink,player2drink,player3drink,player4drink;
        int animatetime;
        int animatetimefan;
        int congrats;
        bool isincup;
        int totalcups, computercups;
        bool computergo;
        PlayerIndex playerplayer, startedplayer;
        int menutimer;
        AudioEngine audioEngine;
        WaveBank waveBank;
        SoundBank soundBank;
        Cue error, select, crowdright, crowdwrong, Glass, Cup, Bounce, Canopen, music;
        int timeframe2;
        bool operationPending;
        private GameData gameData;
        bool deviceselected;
        StorageDevice storageDevice2;

        /// <summary>
        /// Gravity of 800 units along positive Y, which is downward in XNA screen coordinates.
        /// </summary>
        PhysicsSimulator simulator = new PhysicsSimulator(new Vector2(0, 800));

        bool startcheckingforfall;
        int newheight;
        bool firstbounce;
        int computerpower;

        bool toofar; bool tooshort;

        decimal timer;

        int menuoptions;
        int howtoplay;
        int level;
        int timeframe;
        int PingpongballXstart;
        int PingpongballYstart;
        float cuestickX;
        float cuestickY;

        /// <summary>
        /// One texture per level, parallel to numOfCapsPerLevel and indexed the same way.
        /// </summary>
        Texture2D[] textureFrame = new Texture2D[TOTALLEVELS];
        Texture2D[] upgradeFrame = new Texture2D[7];

        /// <summary>
        /// With sheetSize 7 by 2, this describes a sprite sheet of 14 cells of 100x100 pixels,
        /// 700x200 pixels in all; currentFrame holds the column and row of the cell in use.
        /// </summary>
        Point frameSize = new Point(100, 100);
        Point currentFrame = new Point(0, 0);
        Point sheetSize = new Point(7, 2);
        bool goup = true;

        String backgroundselect = "Living Room";

        /// <summary>
        /// drink starts at 1 and power at 50 before any shot is taken.
        /// </summary>
        int drink = 1; int power = 50;

        /// <summary>
        /// All five flags start true, so the first frames run with play allowed, the minimap on,
        /// shooting enabled, fading in and the logo shown.
        /// </summary>
        bool playok = true; bool DrawMiniMapBool = true; bool canShoot = true; bool fadingIn = true; bool showlogo = true;

        bool training = true;

        /// <summary>
        /// Cups are named by row then position: cup11 to cup15 form one row and cup21 to cup25 the
        /// other. Each flag starts true, with every cup on the table.
        /// </summary>
        bool cup11ontable = true; bool cup12ontable = true; bool cup13ontable = true; bool cup14ontable = true; bool cup15ontable = true;
        bool cup21ontable = true; bool cup22ontable = true; bool cup23ontable = true; bool cup24ontable = true; bool cup25ontable = true;

        /// <summary>
        /// A 5 by 2 sheet of 200x200 cells, 1000x400 pixels in all.
        /// </summary>
        Point frameSizeCap = new Point(200, 200);
        Point currentFrameCap = new Point(0, 0);
        Point sheetSizeCap = new Point(5, 2);

        /// <summary>
        /// A 5 by 2 sheet of 400x320 cells, 2000x640 pixels in all.
        /// </summary>
        Point frameSizeFan = new Point(400, 320);
        Point currentFrameFan = new Point(0, 0);
        Point sheetSizeFan = new Point(5, 2);

        level checklevel1 = new level();

        double computerrotation = 3.7;

        Calc calc = new Calc();

        // --------------------- the objects that represent the physical bodies as well as the additional
        // --------------------- graphical properties, such as Textures and Origins
        int gamestate = -1;

        /// <summary>
        /// WallBody, WallGeom, WallTexture and WallOrigin are parallel arrays: a wall's body,
        /// collision shape, image and draw origin share one index from 0 to 4.
        /// </summary>
        Body[] WallBody = new Body[5]; // added a 5th for between X and Y cups
        Geom[] WallGeom = new Geom[5];
        Texture2D[] WallTexture = new Texture2D[5];
        Vector2[] WallOrigin = new Vector2[5];



        Body rectangleBody;
        Geom rectangleGeom;
        Texture2D rectangleTexture;
        Vector2 rectangleOrigin;

        Body cuestickBody;
        Geom cuestickGeom;
        Texture2D cuestickTexture;
        Vector2 cuestickOrigin;

        /// <summary>
        /// Each cup has a matching Body, Geom, Texture2D, Origin, Xstart and Ystart field keyed by
        /// the same two-digit suffix. A change to one cup must be made in all six groups.
        /// </summary>
        Body cup21Body;
        Body cup22Body;
        Body cup23Body;
        Body cup24Body;
        Body cup25Body;

        Body cup11Body;
        Body cup12Body;
        Body cup13Body;
        Body cup14Body;
        Body cup15Body;

        Geom cup21Geom;
        Geom cup22Geom;
        Geom cup23Geom;
        Geom cup24Geom;
        Geom cup25Geom;

        Geom cup11Geom;
        Geom cup12Geom;
        Geom cup13Geom;
        Geom cup14Geom;
        Geom cup15Geom;

        Texture2D cup21Texture;
        Texture2D cup22Texture;
        Texture2D cup23Texture;
        Texture2D cup24Texture;
        Texture2D cup25Texture;

        Texture2D cup11Texture;
        Texture2D cup12Texture;
        Texture2D cup13Texture;
        Texture2D cup14Texture;
        Texture2D cup15Texture;

        Vector2 cup21Origin;
        Vector2 cup22Origin;
        Vector2 cup23Origin;
        Vector2 cup24Origin;
        Vector2 cup25Origin;

        Vector2 cup11Origin;
        Vector2 cup12Origin;
        Vector2 cup13Origin;
        Vector2 cup14Origin;
        Vector2 cup15Origin;

        // --- CAPS
        Geom[] CapGeom = new Geom[3];
        /// <summary>
        /// CapGeom, CapBody, CapPosition and CapHit are parallel, so at most three caps exist at
        /// once, each tracked at the same index.
        /// </summary>
        Body[] CapBody = new Body[3];
        Vector2[] CapPosition = new Vector2[3];
        bool[] CapHit = new bool[3];

        int cup21Xstart;
        int cup22Xstart;
        int cup23Xstart;
        int cup24Xstart;
        int cup25Xstart;

        int cup11Xstart;
        int cup12Xstart;
        int cup13Xstart;
        int cup14Xstart;
        int cup15Xstart;


        int cup21Ystart;
        int cup22Ystart;
        int cup23Ystart;
        int cup24Ystart;
        int cup25Ystart;

        int cup11Ystart;
        int cup12Ystart;
        int cup13Ystart;
        int cup14Ystart;
        int cup15Ystart;

        Body PingpongballBody;
        Geom PingpongballGeom;
        Texture2D PingpongballTexture;
        Vector2 PingpongballOrigin;

        // --- CAPS
        int[] numOfCapsPerLevel = new int[TOTALLEVELS];
        /// <summary>
        /// Seven entries, the same length as upgradeFrame.
        /// </summary>
        bool[] unlocked = new bool[7];
        int[] setting = new int[5];

        int selection, computerdrink;
        int totaldrinks, extradrink, currentDot, DotTimer;
        Texture2D dot;
        bool startdots;
        bool paused;
        int cameraposition;

        int playerturn = 1;
        /// <summary>
        /// Every seat starts computer controlled, and play starts with player 1.
        /// </summary>
        bool computer1 = true, computer2 = true, computer3 = true, computer4 = true;

        GamePadState currentState;
        GamePadState currentState1, currentState2, currentState3, currentState4;
        /// <summary>
        /// Must equal the length of DotPosition. A larger value would index past the end of the
        /// array, and a smaller one would leave slots unused.
        /// </summary>
        int totaldots = 500;
        Vector2[] DotPosition = new Vector2[500];



        /// <summary>
        /// Requests a 1280x720 back buffer and makes asset names load relative to the Content
        /// folder. It also adds a GamerServicesComponent so that gamer services, which the XNA
        /// Guide and storage device APIs depend on, are updated with the game every frame.
        /// </summary>
        public Game1() {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Components.Add(new GamerServicesComponent(this));
        }

    }
}
