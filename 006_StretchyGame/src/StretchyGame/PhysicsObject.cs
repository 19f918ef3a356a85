/*
 * Contract for objects that add themselves to a Farseer physics simulator and remove themselves
 * from it.
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace StretchyGame
{
	interface PhysicsObject
	{
		void AddToPhysicsSimulator(PhysicsSimulator physics);
		void RemoveFromPhysicsSimulator(PhysicsSimulator physics);
	}
}
