/*
 * Extension reporting whether the gamer signed in on a controller may purchase content; it is
 * false when no gamer is signed in there.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Zenvozo
{
    public static class PlayerIndexExtensions
    {
        public static bool CanBuyGame(this PlayerIndex player)
        {
            return Gamer.SignedInGamers[player]?.Privileges.AllowPurchaseContent ?? false;
        }
    }
}
