using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.Tools
{
    /// <summary>
    /// Load package. Package holds a full asset name("User\Pic1\Background\Sprite1").
    /// </summary>
    [Serializable]
    public struct LoadPackage
    {
        /// <summary>
        /// Message shown in loadscreen.
        /// </summary>
        public string LoadMessage;
        /// <summary>
        /// "User\Pic1\Background\Sprite1"
        /// </summary>
        public string AssetName;
        /// <summary>
        /// Content type like texture2D
        /// </summary>
        public string Type;
        /// <summary>
        /// ContentManager Index
        /// </summary>
        public int Index;
    }
}
