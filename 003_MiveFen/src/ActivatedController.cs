using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.GameObjects;
using MiveFen.Tools;

namespace MiveFen
{
    /// <summary>
    /// Describes an ActivatedController.
    /// </summary>
    public struct ActivatedController
    {
        /// <summary>
        /// XNAs PlayerIndex.
        /// </summary>
        public PlayerIndex PlayerIndex;
        /// <summary>
        /// GameController like 1 controller.
        /// 1 keyboard.
        /// </summary>
        public int PlayerGameIndex;
        /// <summary>
        /// If PlayerIndex is the keyboard.
        /// There can only be 1 keyboard.
        /// </summary>
        public bool IsKeyboard;
    }
}
