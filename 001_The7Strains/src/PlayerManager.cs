/*
 * Keeps the list of player assets for a match and forwards update, input and draw calls to each
 * player before the base manager's own pass. LoadContent fills four texture tables of five entries
 * each. AddPlayer later uses a player's ColorIndex to pick its star, crosshair, dead and infected
 * images from those tables, so content must be loaded before any player is added. Spawn points
 * come from FindPositionForPlayer, which samples near the board centre and records each chosen
 * spot in the board's temporary dead zones. Other code can query the positions of living
 * uninfected players, freeze every player, or restore all players to round-start values.
 */
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;

namespace The7Strains
{
    public class PlayerManager : GameAssetManager
    {
        /// <summary>
        /// Each read copies the list into a new array, so callers can't add or remove players
        /// through it.
        /// </summary>
        public PlayerGameAsset[] Players { get { return players.ToArray(); } }

        List<PlayerGameAsset> players = new List<PlayerGameAsset>();

        /// <summary>
        /// Each of these four tables holds one texture per colour index 0 to 4 (blue, green,
        /// orange, purple, red), in the order LoadContent fills them.
        /// </summary>
        Texture2D[] starTextures = new Texture2D[5];
        Texture2D[] crosshairTextures = new Texture2D[5];
        Texture2D[] deadTextures = new Texture2D[5];
        Texture2D[] infectedTextures = new Texture2D[5];

        /// <summary>
        /// Passes the shared objects to the base manager, then stores the physics simulator and
        /// audio manager in inherited properties.
        /// </summary>
        public PlayerManager(Game game, GameBoard gameBoard, GameOptions gameOptions, PhysicsSimulator physicsSimulator, AudioManager audioManager)
            : base(game, gameBoard, gameOptions)
        {
            PhysicsSimulator = physicsSimulator;
            AudioManager = audioManager;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The slot order must match across all four tables, because AddPlayer reads the same
            // ColorIndex from each one.
            starTextures[0] = Content.Load<Texture2D>("Images/Players/StarBlue");
            starTextures[1] = Content.Load<Texture2D>("Images/Players/StarGreen");
            starTextures[2] = Content.Load<Texture2D>("Images/Players/StarOrange");
            starTextures[3] = Content.Load<Texture2D>("Images/Players/StarPurple");
            starTextures[4] = Content.Load<Texture2D>("Images/Players/StarRed");
            crosshairTextures[0] = Content.Load<Texture2D>("Images/Players/CrosshairBlue");
            crosshairTextures[1] = Content.Load<Texture2D>("Images/Players/CrosshairGreen");
            crosshairTextures[2] = Content.Load<Texture2D>("Images/Players/CrosshairOrange");
            crosshairTextures[3] = Content.Load<Texture2D>("Images/Players/CrosshairPurple");
            crosshairTextures[4] = Content.Load<Texture2D>("Images/Players/CrosshairRed");
            deadTextures[0] = Content.Load<Texture2D>("Images/Players/DeadBlue");
            deadTextures[1] = Content.Load<Texture2D>("Images/Players/DeadGreen");
            deadTextures[2] = Content.Load<Texture2D>("Images/Players/DeadOrange");
            deadTextures[3] = Content.Load<Texture2D>("Images/Players/DeadPurple");
            deadTextures[4] = Content.Load<Texture2D>("Images/Players/DeadRed");
            infectedTextures[0] = Content.Load<Texture2D>("Images/Players/InfectedBlue");
            infectedTextures[1] = Content.Load<Texture2D>("Images/Players/InfectedGreen");
            infectedTextures[2] = Content.Load<Texture2D>("Images/Players/InfectedOrange");
            infectedTextures[3] = Content.Load<Texture2D>("Images/Players/InfectedPurple");
            infectedTextures[4] = Content.Load<Texture2D>("Images/Players/InfectedRed");
        }


        public override void Update(GameTime gameTime)
        {
            // Update Players.
            foreach (PlayerGameAsset player in players)
                player.Update(gameTime);

            base.Update(gameTime);
        }

        public override void HandleInput(InputState input)
        {
            // Handle input for Players.
            foreach (PlayerGameAsset player in players)
                player.HandleInput(input);

            base.HandleInput(input);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Draw Players.
            foreach (PlayerGameAsset player in players)
                player.Draw(spriteBatch);

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Builds a player from its menu options. ColorIndex must be 0 to 4 or the texture lookups
        /// throw, and LoadContent must already have run or the looked-up textures are null.
        /// </summary>
        public void AddPlayer(PlayerOptions playerOptions)
        {
            PlayerGameAsset player = new PlayerGameAsset(this);

            player.Gamertag = playerOptions.Gamertag;
            player.ColorIndex = playerOptions.ColorIndex;
            player.PlayerTexture = playerOptions.PlayerColorTexture;
            player.FontColor = playerOptions.FontColor;
            player.PlayerIndex = playerOptions.PlayerIndex;
            player.PlayerIndexTexture = playerOptions.PlayerIndexTexture;   
            player.StarTexture = starTextures[player.ColorIndex];
            player.Crosshair = crosshairTextures[player.ColorIndex];
            player.DeadTexture = deadTextures[player.ColorIndex];
            player.InfectedTexture = infectedTextures[player.ColorIndex];
            // Physics is generated first, and the spawn point is chosen and assigned to Position
            // only after that.
            player.GeneratePhysics();
            player.Position = FindPositionForPlayer();

            players.Add(player);
        }

        /// <summary>
        /// Picks a random point within 200 units of the board centre on each axis. Random.Next
        /// excludes its upper bound, so a board 1280 wide gives x from 440 to 839. Up to ten
        /// candidates are checked against both board tests with radius 9.5, and if all ten fail,
        /// the last candidate is still used.
        /// </summary>
        public Vector2 FindPositionForPlayer()
        {
            Vector2 tempPosition;

            int numberOfTries = 0;
            do
            {
                tempPosition = new Vector2(
                    randomNumber.Next(((int)GameBoard.Width / 2) - 200, ((int)GameBoard.Width / 2) + 200),
                    randomNumber.Next(((int)GameBoard.Height / 2) - 200, ((int)GameBoard.Height / 2) + 200)
                    );
                if (GameBoard.CheckForValidPosition(tempPosition, 9.5f) &&
                    GameBoard.CheckForValidTempPosition(tempPosition, 9.5f))
                    break;
                numberOfTries++;
            } while (numberOfTries < 10);

            // The chosen point, fallback or not, is stored on the board as a temporary dead zone
            // of radius 9.5. Nothing in this class removes it, and ResetPlayers adds one more per
            // player each time it runs.
            DeadZone deadZone = new DeadZone();
            deadZone.Origin = tempPosition;
            deadZone.Radius = 9.5f;
            GameBoard.TempDeadZones.Add(deadZone);

            return tempPosition;
        }

        /// <summary>
        /// Returns an empty array when every player is dead or infected.
        /// </summary>
        public Vector2[] PositionsOfNotInfectedPlayers
        {
            get
            {
                List<Vector2> positions = new List<Vector2>();

                foreach (PlayerGameAsset player in players)
                {
                    if (player.PlayerState == PlayerState.NotInfected && player.IsAlive)
                        positions.Add(player.Position);
                }

                return positions.ToArray();
            }
        }

        /// <summary>
        /// Stops each player's body by zeroing its linear and angular velocity; nothing else about
        /// the bodies changes.
        /// </summary>
        public void HoldPlayer()
        {
            foreach (PlayerGameAsset player in players)
            {
                player.Body.LinearVelocity = Vector2.Zero;
                player.Body.AngularVelocity = 0;
            }
        }

        /// <summary>
        /// Restores each player to a fresh round: alive, health 5, not infected, no rocks, zeroed
        /// stats and a new spawn point. Re-enabling the body and geometry lets a player who was
        /// switched off during the last round move and collide again.
        /// </summary>
        public void ResetPlayers()
        {
            foreach (PlayerGameAsset player in players)
            {
                player.IsAlive = true;
                player.Health = 5;
                player.PlayerState = PlayerState.NotInfected;
                player.Rocks.Clear();
                player.StatsScore = 0;
                player.StatsNumberOfRocksPickedUp = 0;
                player.StatsNumberOfThrows = 0;
                player.StatsNumberOfStrainsHit = 0;
                player.StatsNumberOfStrainsSquashed = 0;
                player.Position = FindPositionForPlayer();
                player.IsVulnerable = false;
                player.Body.Enabled = true;
                player.Geometry.CollisionEnabled = true;
            }
        }
    }
}
