/*
 * A background bird: a 50x40 sprite that plays a looping idle animation loaded from the given
 * content key. Its start frame is chosen at random.
 */
using System;
using MiveFen.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.Graphics;
using MiveFen;
using MiveFen_Physics2D;

namespace ChangeOfColor
{
    public class Bird : MiveFen_2D_Object
    {
        private float m_speed = ManagerManager.Random.Next( 15, 25 );
        
        public virtual void InitWithContent( string content )
        {
            Sprite = new MiveFen_Sprite( 0, 0, 50, 40 );
            
            Animation idle = new Animation();
            idle.SetupAnimation( content, @"Textures/Backgrounds/bird_idle", 320, 240, 48, 15, true );
            Sprite.AddAnimation( "BASE", idle );
            Sprite.ChangeAnimation( "BASE" );
            // Random start frames keep several birds from flapping in lockstep. This line runs
            // after ChangeAnimation so that the frame it sets is the one the sprite starts on.
            idle.CurrentFrame = ManagerManager.Random.Next( idle.NrFrames );
        }
    }
}
