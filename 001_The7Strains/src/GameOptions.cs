/*
 * Holds one match's settings, mostly as small integer indices plus enum values, and turns them
 * into concrete game numbers through read-only properties. Menu screens such as
 * MapSettingsMenuScreen write the indices directly. The derived counts are recomputed on every
 * read, so they always reflect the current indices. The board size feeds the tile count, and
 * strains, mountains, trees and rocks are all scaled from that tile count. The constructor sets
 * the defaults, and only it checks trial mode.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace The7Strains
{
    public class GameOptions
    {
        public int CurrentRound { get; set; }
        public MenuMode MenuMode { get; set; }

        /// <summary>
        /// Each *Option integer is a position in a fixed table of choices, and the properties below
        /// translate it. An index outside a table falls through to that property's own fallback
        /// value.
        /// </summary>
        public int DifficultyOption { get; set; }
        public int RoundsOption { get; set; }
        public int RockCapacityOption { get; set; }
        public OnOff FriendlyFireOption { get; set; }
        public OnInfected InfectedOption { get; set; }
        public StrainSpeed StrainSpeedOption { get; set; }
        public GameQuantity StrainLevelOne { get; set; }
        public GameQuantity StrainLevelTwo { get; set; }
        public GameQuantity StrainLevelThree { get; set; }
        public GameQuantity StrainLevelFour { get; set; }
        public GameQuantity StrainLevelFive { get; set; }
        public GameQuantity StrainLevelSix { get; set; }
        public GameQuantity StrainLevelSeven { get; set; }
        public GameQuantity BulkStrainSettings { get; set; }
        public int GameBoardSizeOption { get; set; }
        public int MountainsOption { get; set; }
        public int TreesOption { get; set; }
        public int RocksOption { get; set; }
        public bool hasSettingsBeenChanged = false; // This flag is for Simple Mode so that I don't have to dynamonically create the options from scratch while the user is playing the game in Simple Mode with the same settings.

        /// <summary>
        /// Counts the Players list live, so it changes as soon as entries are added to or removed
        /// from Players.
        /// </summary>
        public int NumberOfPlayers { get { return Players.Count; } }
        public int Difficulty { get { return DifficultyOption; } }
        /// <summary>
        /// Maps index n to 2n+1 for n from 0 to 4; for example, the default index 1 gives 3 rounds.
        /// </summary>
        public int NumberOfRounds
        {
            get
            {
                if (RoundsOption == 0)
                {
                    return 1;
                }
                else if (RoundsOption == 1)
                {
                    return 3;
                }
                else if (RoundsOption == 2)
                {
                    return 5;
                }
                else if (RoundsOption == 3)
                {
                    return 7;
                }
                else if (RoundsOption == 4)
                {
                    return 9;
                }
                // This should never happen, but just in case it does we return 1
                return 1;
            }
        }

        /// <summary>
        /// Tiles per side, so the default index 1 gives a 3x3 board. Any other index gives a zero
        /// vector, and every tile-based count below then comes out as 0.
        /// </summary>
        public Vector2 GameBoardSize
        {
            get
            {
                if (GameBoardSizeOption == 0)
                {
                    return new Vector2(2, 2);
                }
                else if (GameBoardSizeOption == 1)
                {
                    return new Vector2(3, 3);
                }
                else if (GameBoardSizeOption == 2)
                {
                    return new Vector2(5, 5);
                }
                return new Vector2(Vector2.Zero.X, Vector2.Zero.Y);
            }
        }

        public int GameBoardNumberOfTiles {get { return (int)(GameBoardSize.X * GameBoardSize.Y); }}
        /// <summary>
        /// With the default Difficulty 1 on a 3x3 board this is (1+1) * 9 * 2 = 36 strains.
        /// </summary>
        public int NumberOfStrains{get{return ((Difficulty + 1) *  GameBoardNumberOfTiles * 2);}}
        /// <summary>
        /// Index 1 uses integer division, so 9 tiles give 2 mountains and a 2x2 board gives 1.
        /// Index 2 truncates the product, so 9 * 1.3 = 11.7 gives 11.
        /// </summary>
        public int NumberOfMountains
        {
            get 
            {
                int returnNumber = 0;
                if (MountainsOption == 0)
                {
                    returnNumber = 0;
                }
                else if (MountainsOption == 1)
                {
                    returnNumber = GameBoardNumberOfTiles / 4;
                }
                else if (MountainsOption == 2)
                {
                    returnNumber = (int)((GameBoardNumberOfTiles * 1.3f));
                }

                return returnNumber; 
            }
        }
        /// <summary>
        /// Index 1 gives one tree per tile; index 2 truncates, so 9 tiles give 15 trees (15.3).
        /// </summary>
        public int NumberOfTrees
        {
            get
            {
                int returnNumber = 0;
                if (TreesOption == 0)
                {
                    returnNumber = 0;
                }
                else if (TreesOption == 1)
                {
                    returnNumber = GameBoardNumberOfTiles;
                }
                else if (TreesOption == 2)
                {
                    returnNumber = (int)((GameBoardNumberOfTiles * 1.7f));
                }

                return returnNumber; 
            }
        }
        /// <summary>
        /// Index 1 gives one rock per tile; index 2 truncates, so 9 tiles give 22 rocks (22.5) and
        /// 25 tiles give 62.
        /// </summary>
        public int NumberOfRocks
        {
            get 
            {
                int returnNumber = 0;
                if (RocksOption == 0)
                {
                    returnNumber = 0;
                }
                else if (RocksOption == 1)
                {
                    returnNumber = GameBoardNumberOfTiles;
                }
                else if (RocksOption == 2)
                {
                    returnNumber = (int)((GameBoardNumberOfTiles * 2.5f));
                }

                return returnNumber; 
            }
        }

        /// <summary>
        /// Uses the same 1/3/5/7/9 table as NumberOfRounds, so the default index 2 gives 5 rocks.
        /// An out-of-range index gives 0 here rather than 1.
        /// </summary>
        public int NumberOfRocksPlayerCanHold
        {
            get 
            {
                if (RockCapacityOption == 0)
                {
                    return 1;
                }
                else if (RockCapacityOption == 1)
                {
                    return 3;
                }
                else if (RockCapacityOption == 2)
                {
                    return 5;
                }
                else if (RockCapacityOption == 3)
                {
                    return 7;
                }
                else if (RockCapacityOption == 4)
                {
                    return 9;
                }
                return 0;
            }
        }

        // This variable will hold the player's stats when the game is over.
        public List<Stats> PlayerStats = new List<Stats>();
        // When the players are infected, they are put in this list and later we can clean them up.
        public List<PlayerGameAsset> InfectedPlayers = new List<PlayerGameAsset>();
        // This list is used to store the gamertag and index for your player in the settings to players menu.
        public List<PlayerOptions> Players = new List<PlayerOptions>();

        /// <summary>
        /// Guide.IsTrialMode is read only here. A GameOptions built in trial mode keeps the trial
        /// overrides for strain levels two, three and five until a new instance is made.
        /// </summary>
        public GameOptions()
        {
            CurrentRound = 1;

            // Tells the app if the game settings are set to simple or advanced mode.
            MenuMode = The7Strains.MenuMode.Simple;

            // Default settings for options.
            DifficultyOption = 1;
            RoundsOption = 1;
            RockCapacityOption = 2;
            FriendlyFireOption = OnOff.On;
            InfectedOption = OnInfected.Strain;
            StrainSpeedOption = StrainSpeed.Normal;
            StrainLevelOne = GameQuantity.Tons;
            StrainLevelTwo = GameQuantity.Many;
            StrainLevelThree = GameQuantity.Many;
            StrainLevelFour = GameQuantity.Few;
            StrainLevelFive = GameQuantity.Few;
            StrainLevelSix = GameQuantity.Few;
            StrainLevelSeven = GameQuantity.Few;
            BulkStrainSettings = GameQuantity.Tons;

            // These defaults match the labels "Medium Map", "Many Mountains", "Few Trees" and "Few
            // Rocks" in MapSettingsMenuScreen.
            GameBoardSizeOption = 1;
            MountainsOption = 2;
            TreesOption = 1;
            RocksOption = 1;

            //TRAIL VERSION
            if (Guide.IsTrialMode) 
            {
                // Changes Available Game Options
                StrainLevelTwo = GameQuantity.None;
                StrainLevelThree = GameQuantity.None;
                StrainLevelFive = GameQuantity.None;
            }
        }
    }
}
