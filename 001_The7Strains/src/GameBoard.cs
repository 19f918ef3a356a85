/*
 * Builds a tiled background from one grass texture and keeps circular dead zones that block
 * placement. The constructor loads the textures and then lays out the tiles, so tile positions,
 * Width and Height all depend on the texture having been loaded first. Permanent zones are added
 * one at a time, while the temporary list is replaced as a whole. Both position checks reject a
 * circle that overlaps any zone in their list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace The7Strains
{
    public class GameBoard
    {
        public Texture2D Texture { get; set; }

        private Color color = Color.White;
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        Game game;
        ContentManager content;
        /// <summary>
        /// Tile counts across (X) and down (Y), stored as floats and compared against the integer
        /// loop counters.
        /// </summary>
        Vector2 tiles;
        List<Vector2> tilePositions = new List<Vector2>();

        Texture2D deadZoneTexture;
        List<DeadZone> deadZones = new List<DeadZone>();

        public List<DeadZone> TempDeadZones = new List<DeadZone>();

        public GameBoard(Game game, Vector2 tiles)
        {
            this.game = game;
            this.tiles = tiles;
            Initialize();
        }

        public void Initialize()
        {
            // Content must load before the tiles are laid out, because InitializeTiles, Width and
            // Height all read the texture size.
            LoadContent();
            InitializeTiles();
        }

        protected void LoadContent()
        {
            // Create a new content manager to load content used just by this level.
            if (content == null)
            {
                content = new ContentManager(game.Services, "Content");
            }

            Texture = content.Load<Texture2D>(@"Images/Terrain/GrassBackground");
            deadZoneTexture = content.Load<Texture2D>(@"Images/Misc/Blank");
        }

        public void UnloadContent()
        {
            content.Unload();
        }

        public void InitializeTiles()
        {
            for (int i = 0; i < tiles.Y; i++)
            {
                for (int j = 0; j < tiles.X; j++)
                {
                    // Stores each tile's top-left corner; e.g. a 256-pixel texture on a 3x2 board
                    // gives x values 0, 256 and 512 in rows at y 0 and 256.
                    tilePositions.Add(new Vector2(j * Texture.Width, i * Texture.Height));
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Vector2 position in tilePositions)
            {
                // Adds half the texture size back because the sprite is drawn around its centre,
                // so its top-left still lands on the stored corner.
                spriteBatch.Draw(Texture, new Vector2(position.X + Texture.Width / 2f, position.Y + Texture.Height / 2f),
                    null, Color, 0f, new Vector2(Texture.Width / 2f, Texture.Height / 2f), 
                    1f, SpriteEffects.None, 1f);
            }
        }

        public void DrawDeadZones(SpriteBatch spriteBatch)
        {
            foreach (DeadZone deadZone in deadZones)
            {
                // The source rectangle is the zone's diameter and the draw origin is its radius,
                // so the translucent square is centred on the zone.
                spriteBatch.Draw(deadZoneTexture, deadZone.Origin, new Rectangle((int)(deadZone.Origin.X - deadZone.Radius), (int)(deadZone.Origin.Y - deadZone.Radius),
                    (int)deadZone.Radius * 2, (int)deadZone.Radius * 2), new Color(Color.White, 75), 0f, new Vector2(deadZone.Radius), 
                    1f, SpriteEffects.None, 0.5f);
            }
        }

        /// <summary>
        /// Pixel size of the whole board: tile count times texture size.
        /// </summary>
        public int Width { get { return (int)tiles.X * Texture.Width; } }
        public int Height { get { return (int)tiles.Y * Texture.Height; } }

        public void AddDeadZone(DeadZone deadZone)
        {
            deadZones.Add(deadZone);
        }

        public bool CheckForValidPosition(Vector2 position, float radius)
        {
            if (deadZones.Count == 0)
            {
                return true;
            }

            float distance;

            foreach (DeadZone deadZone in deadZones)
            {
                distance = Vector2.Distance(deadZone.Origin, position);

                // Circles overlap when their centres are closer than the sum of their radii; a
                // distance exactly equal to that sum still counts as valid.
                if (distance < deadZone.Radius + radius)
                {
                    return false;
                }
            }

            return true;
        }

        public void UpdateTempDeadZones(DeadZone[] deadZones)
        {
            // Clearing first means the list holds only the latest set passed in.
            TempDeadZones.Clear();

            foreach (DeadZone deadZone in deadZones)
            {
                TempDeadZones.Add(deadZone);
            }
        }

        public bool CheckForValidTempPosition(Vector2 position, float radius)
        {
            if (TempDeadZones.Count == 0)
            {
                return true;
            }

            float distance;
            foreach (DeadZone deadZone in TempDeadZones)
            {
                distance = Vector2.Distance(deadZone.Origin, position);
                float extraRoom = 0;

                // Same overlap test as CheckForValidPosition, but against the temporary zones;
                // extraRoom is zero, so it adds no margin.
                if (distance < deadZone.Radius + radius + extraRoom)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
