/*
 * A Painting variant with animated overlays. The constructor passes everything to Painting, and
 * InitOverlay adds two birds and a yellow glowing-lights sprite as children at fixed positions.
 */
using System;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;
using MiveFen.Graphics;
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
    public class Painting_2 : Painting
    {
        #region Constructors and destructors

       /// <summary>
       /// All arguments go unchanged to the Painting constructor; this class adds nothing at
       /// construction.
       /// </summary>
       public Painting_2(int nrOfParts, int nrOfRows, Rectangle space, string contentDir, string content, int sceneStartIndex)
            : base(nrOfParts, nrOfRows, space, contentDir, content, sceneStartIndex)
        {
           
        }

        #endregion

        /// <summary>
        /// Each overlay is loaded from Content before it joins the children.
        /// </summary>
        public override void InitOverlay()
        {
            Bird bird = new Bird();
            bird.Position = new Vector3(50, 55, 0);
            bird.InitWithContent(Content);
            // The first bird is mirrored horizontally, so it faces the other way from the second.
            bird.Sprite.Effect = SpriteEffects.FlipHorizontally;
            // Both birds share depth 0.35, while the glow uses 0.31, which puts the glow on a
            // different layer from the birds.
            bird.Depth2D = 0.35f;
            AddNodeObjectToChildren(bird);

            Bird bird2 = new Bird();
            bird2.Position = new Vector3(40, 125, 0);
            bird2.InitWithContent(Content);
            // Scaled after InitWithContent has set the size, to 70%; for example, 100 wide becomes
            // 70. Convert.ToInt32 rounds to the nearest integer instead of truncating.
            bird2.Sprite.Width = System.Convert.ToInt32(bird2.Sprite.Width * 0.7f);
            bird2.Sprite.Height = System.Convert.ToInt32(bird2.Sprite.Height * 0.7f);
            bird2.Depth2D = 0.35f;
            AddNodeObjectToChildren(bird2);

            Glowing_lights glow = new Glowing_lights();
            glow.InitWithContent(Content);
            glow.Position = new Vector3(320, 150, 0);
            glow.Depth2D = 0.31f;
            // The tint is set on the sprite after InitWithContent, so it is applied to the sprite
            // that call set up.
            glow.Sprite.Color = Color.Yellow;
            AddNodeObjectToChildren(glow);
        }
    }

 


}
