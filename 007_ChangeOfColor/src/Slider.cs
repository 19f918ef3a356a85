/*
 * A slider whose bar is a sprite one fifth of the viewport wide and 15 pixels tall, with a
 * SliderMarker child that UpdateSlider positions.
 */
using System;
using MiveFen.GameObjects;
using Microsoft.Xna.Framework;
using MiveFen.Graphics;
using MiveFen.GameObjects.Gui;
using MiveFen;

namespace ChangeOfColor
{
    public class Slider : MiveFen_Slider
    {
        public override void Init()
        {
            // The width is read from the viewport, so Init needs the graphics device to be ready.
            Sprite = new MiveFen_Sprite(0, 0, Convert.ToInt32(ManagerManager.GameManager.GraphicsDevice.Viewport.Width*0.2f),15);

            Animation rectAnimation = new Animation();
            rectAnimation.SetupAnimation("Content", "Textures/MenuItems/singleStroke");
            Sprite.AddAnimation("BASE", rectAnimation);
            Sprite.ChangeAnimation("BASE");

            //Make the Marker
            Marker = new SliderMarker();

            //Add the marker to the slider
            AddNodeObjectToChildren(Marker, "SLIDER");

            //Update the spritePosition values
            UpdateSlider();
        }
    }
}
