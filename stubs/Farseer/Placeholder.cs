namespace FarseerGames.FarseerPhysics { }
