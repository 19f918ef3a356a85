/*
 * Moves a 2D view toward the average of the points it is given and turns its position into a
 * translation matrix for drawing in board space. The constructor places it at the board centre.
 * SetDestination picks the target, and each Update call moves Position 5% of the remaining
 * distance toward it. Matrix and Difference therefore shift a little each frame rather than
 * jumping.
 */
using System;
using System.Linq;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    public class Camera
    {
        private Vector2 origin;
        private GameBoard gameBoard;

        public Vector2 Position { get; set; }
        public Vector2 Destination { get; set; }

        public Camera(GraphicsDevice graphics, GameBoard gameBoard)
        {
            origin.X = graphics.Viewport.Width / 2f;
            origin.Y = graphics.Viewport.Height / 2f;

            this.gameBoard = gameBoard;

            Position = new Vector2(gameBoard.Width / 2, gameBoard.Height / 2);
        }

        /// <summary>
        /// With no arguments the target is the board centre; otherwise it is the mean, e.g. (0,0)
        /// and (100,50) give (50,25).
        /// </summary>
        public void SetDestination(params Vector2[] positions)
        {
            if (positions.Count() == 0)
            {
                Destination = new Vector2(gameBoard.Width / 2, gameBoard.Height / 2);
            }
            else
            {
                Vector2 center = Vector2.Zero;
                
                foreach(Vector2 position in positions)
                {
                    center += position;
                }

                center = center / positions.Count();

                Destination = center;
            }
        }

        public void Update()
        {
            if (Position != Destination)
                Position = Vector2.Lerp(Position, Destination, 0.05f);
        }

        public Matrix Matrix
        {
            // Shifts the world so that Position lands on the viewport centre held in origin.
            get { return Matrix.CreateTranslation(origin.X - Position.X, origin.Y - Position.Y, 0); }
        }
        
        public Vector2 Difference
        {
            get { return new Vector2(origin.X - Position.X, origin.Y - Position.Y); }
        }
    }
}
