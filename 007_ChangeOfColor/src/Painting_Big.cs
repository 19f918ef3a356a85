/*
 * Empty class with only a parameterless constructor; it holds no state.
 */
using MiveFen.GameObjects;
using MiveFen.Graphics;
using Microsoft.Xna.Framework;
using MiveFen;

namespace ChangeOfColor
{
    public class Painting_Big
    {
        public Painting_Big()
        { 
        }
    }
}
