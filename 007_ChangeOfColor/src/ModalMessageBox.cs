/*
 * Message box shown as a modal node: a background sprite with black text on it. A confirm or
 * cancel input sets RemoveModal, and the base ModalNode turns that into removal through the scene
 * handler on its next update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.GameObjects;
using MiveFen.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveFen.GameObjects.Gui;

namespace ChangeOfColor
{
    // Use this to throw a message box, which the user must confirm
    public class ModalMessageBox : ModalNode
    {
        public ModalMessageBox()
            : base()
        {

        }
        
        /// <summary>
        /// Stretches a blank canvas to the given rectangle and limits the text to 80% of its width
        /// and height; a 400x200 rectangle gives a 320x160 text area.
        /// </summary>
        public ModalMessageBox(string message, Rectangle size)
        {
            Sprite = new MiveFen_Sprite(size);
            
            Animation anim = new Animation();
            anim.SetupAnimation("Content", "Textures/MenuItems/blank_canvas");
            Sprite.AddAnimation("BASE", anim);
            Sprite.ChangeAnimation("BASE");

            Depth2D = 0.01f;

            MiveFen_TextNode text = new MiveFen_TextNode(message, "Content", "Fonts/MessageFont", (int)(size.Width * 0.8f), (int)(size.Height * 0.8f));
            text.ToWideAction = IfToWideAction.DONOTHING;
            text.Depth2D = 0.0f;
            text.Color = Color.Black;

            AddNodeObjectToChildren(text);
        }

        /// <summary>
        /// Sizes the box from the rendered text instead of from a rectangle: a 200x40 text hit box
        /// gives a 300x80 sprite.
        /// </summary>
        public ModalMessageBox(string message)
        {
            Sprite = new MiveFen_Sprite();
            
            Animation anim = new Animation();
            anim.SetupAnimation("Content", "Textures/MenuItems/ModalMessageBox");
            Sprite.AddAnimation("BASE", anim);
            Sprite.ChangeAnimation("BASE");

            Depth2D = 0.01f;
            MiveFen_TextNode text = new MiveFen_TextNode(message, "Content", "Fonts/MessageFont");
            text.ToWideAction = IfToWideAction.DONOTHING;
            text.Depth2D = 0.0f;
            text.Color = Color.Black;

            AddNodeObjectToChildren(text);

            Rectangle rec = text.GetHitBox();

            Sprite.Width = (int)(rec.Width * 1.5f);
            Sprite.Height = (int)(rec.Height * 2.0f); 
        }

        /// <summary>
        /// Start, A and B all dismiss the box; other buttons are ignored.
        /// </summary>
        public override void ButtonPressed(Buttons button)
        {
            switch (button)
            {
                case Buttons.Start:
                case Buttons.A:
                case Buttons.B:
                    RemoveModal = true;
                    break;
            }
        }

        /// <summary>
        /// Escape, Space and Enter dismiss the box; other keys are ignored.
        /// </summary>
        public override void KeyPressed(Keys key)
        {
            switch (key)
            {
                case Keys.Escape:
                case Keys.Space:
				case Keys.Enter:
                    RemoveModal = true;
                    break;
            }
        }
    }
}
