/*
 * Adds a decorative overlay to a painting: two vapor effects, a yellow glowing light and five
 * falling leaves, all attached as children. The constructor passes every argument unchanged to
 * Painting.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveFen.Graphics;
using MiveFen;

namespace ChangeOfColor
{
    public class Painting_3: Painting
    {
        public Painting_3(int nrOfParts, int nrOfRows, Rectangle space, string contentDir, string content, int sceneStartIndex)
           : base(nrOfParts, nrOfRows, space, contentDir, content, sceneStartIndex)
       {
       }
        public override void InitOverlay()
        {
            Waterfall_Cartoon_vapor rain = new Waterfall_Cartoon_vapor();
            rain.Position = new Vector3(175, 97, 0);
            rain.InitWithContent(Content);            
            AddNodeObjectToChildren(rain);

            Waterfall_Cartoon_vapor rain2 = new Waterfall_Cartoon_vapor();
            rain2.Position = new Vector3(160, 200, 0);
            rain2.InitWithContent(Content);
            // The second vapor is shrunk to 40×20 so it sits as a smaller plume below the first.
            rain2.Sprite.Width = 40;
            rain2.Sprite.Height = 20;
            AddNodeObjectToChildren(rain2);

            Glowing_lights lights = new Glowing_lights();
            lights.InitWithContent(Content);
            lights.Position = new Vector3(300, 120, 0);
            lights.Depth2D = 0.31f;
            lights.Sprite.Color = Color.Yellow;
            AddNodeObjectToChildren(lights);

            for (int i = 0; i < 5; i++)
            {
                Leaf leaf = new Leaf();
                leaf.InitWithContent(Content);
                leaf.XMin = 10;
                leaf.XMax = 120;
                // Leaves start at a random x in [10, 130); for example, NextDouble 0.5 gives 70.
                leaf.Position = new Vector3((float)ManagerManager.Random.NextDouble() * 120 + 10, 80, 0);
                leaf.Depth2D = 0.11f;
                leaf.YStart = 80;
                leaf.YLimit = 200;
                // This second assignment overrides the 0.11 above, so leaves share the lights'
                // 0.31 depth.
                leaf.Depth2D = 0.31f;
                AddNodeObjectToChildren(leaf);
            }
        }
    }
}
