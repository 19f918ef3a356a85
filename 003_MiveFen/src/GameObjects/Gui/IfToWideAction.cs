using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace MiveFen.GameObjects.Gui
{
    /// <summary>
    /// Actions for maxWidth
    /// </summary>
    public enum IfToWideAction
    {
        /// <summary>
        /// The word gets moved to the next line.
        /// </summary>
        NEWLINE,
        /// <summary>
        /// The sentece gets scaled down to the size of maxWidth
        /// </summary>
        SCALE,
        /// <summary>
        /// The sentence is left as it is.
        /// </summary>
        DONOTHING
    }
}
