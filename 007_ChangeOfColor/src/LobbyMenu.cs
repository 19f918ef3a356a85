/*
 * A lobby menu button tree. On Init it adds a play button at (200, 100) and a settings button at
 * (500, 300) as its children. Drawing is passed straight to the base class.
 */
using MiveFen.GameObjects.Gui;
using MiveFen.GameObjects;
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
    public class LobbyMenu : MiveFen_ButtonNodeTree
    {
        /// <summary>
        /// base.Init is not called here, so these two buttons are the only setup this menu does.
        /// </summary>
        public override void Init()
        {
            PlayButton pb = new PlayButton();
            pb.Position = new Vector3(200, 100, 0);
            AddNodeObjectToChildren(pb);

            SettingsButton sb = new SettingsButton();
            sb.Position = new Vector3(500, 300, 0);
            AddNodeObjectToChildren(sb);
        }

        public override void Draw2D()
        {
 	         // Adds nothing of its own to drawing and only forwards to the base.
 	         base.Draw2D();
        }
    }
}
