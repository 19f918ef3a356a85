using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using MiveFen.GameObjects;

namespace MiveFen.Graphics
{
    /// <summary>
    /// Struct that holds parameters needed later by the ShaderManager
    /// </summary>
    public struct ShaderParameter
    {
        /// <summary>
        /// Name of the parameter (name of shader-var)
        /// </summary>
        public string Name;
        /// <summary>
        /// Value for variable
        /// </summary>
        public object Value;
    }
}
