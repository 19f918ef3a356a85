/*
 * Builds a full-screen modal that shows the controls picture: an 800x600 blank canvas anchored
 * top-left, with the tutorial image added as a child of the same size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using MiveFen;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;
using MiveFen.Graphics;
using MiveFen.PlayerUtils;

namespace ChangeOfColor
{
    public class ControlsModal : ModalMessageBox
    {
        public ControlsModal() : base()
        {
            this.Sprite = new MiveFen_Sprite(0, 0, 800, 600);

            Animation animation = new Animation();
            animation.SetupAnimation("Content", "Textures/MenuItems/blank_canvas");
            (this.Sprite as MiveFen_Sprite).AddAnimation("BASE", animation);
            (this.Sprite as MiveFen_Sprite).ChangeAnimation("BASE");
            // Canvas and image get depths 0.98 and 1 so their drawing order is fixed.
            this.Depth2D = 0.98f;

            Sprite.Alignment = OriginStates.TopLeft;

            MiveFen_2D_Object controls = new MiveFen_2D_Object("Content", "Textures/MenuItems/tutorial_4", 800, 600);
            controls.Sprite.Alignment = OriginStates.TopLeft;
            controls.Depth2D = 1f;
            this.AddNodeObjectToChildren(controls);
        }
    }
}
