/*
 * Serializable snapshot of one level object. GatherInfo copies the object's id, collision group,
 * transform, depth and sprite state out of a live object. SetupObject writes them back onto a
 * newly built object, placing non-static objects through their physics body.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
namespace ChangeOfColor
{
    [System.Serializable]
    public struct GameObjectInfo
    {
        public string NodeID;
        public ObjectInfo ObjectInfo;

        // node
        public int CollisionGroup;
        public Vector3 Position;
        public float Rotation;
        public float Depth;
        public string ActiveAnimation;
        public SpriteEffects SpriteEffect;

        public void GatherInfo(BaseObject obj)
        {
            ObjectInfo.GatherInfo(obj);

            // Stores the key that the parent uses for this node's id, not the raw id itself.
            NodeID = obj.Parent.GetKeyFromID(obj.NodeID);
            CollisionGroup = obj.CollisionGroup;

            Position = obj.Position;
            // Only the Z rotation is kept.
            Rotation = obj.Rotation.Z;
            Depth = obj.Depth2D;

            ActiveAnimation = obj.Sprite.CurrentAnimation.Name;
            SpriteEffect = obj.Sprite.Effect;
        }
        public BaseObject SetupObject(string content, PhysicsSimulator physics, BaseObject obj)
        {
            ObjectInfo.SetupObject(content, physics, obj);

            obj.NodeID = NodeID;
            obj.CollisionGroup = CollisionGroup;
            obj.Depth2D = Depth;

            obj.Sprite.ChangeAnimation(ActiveAnimation);
            obj.Sprite.Effect = SpriteEffect;
            obj.SetupEffects();

            // Non-static objects are placed through their physics body, which takes a 2D position
            // and an angle converted with ToRadians, so the Z of Position is dropped. Static
            // objects get the stored angle directly as the Z of their rotation vector.
            if (obj.BodyType != MiveFen_Physics2D.BodyType.Static)
            {
                obj.Body.Position = new Vector2(Position.X, Position.Y);
                obj.Body.Rotation = MathHelper.ToRadians(Rotation);
            }
            else
            {
                obj.Position = Position;
                obj.Rotation = new Vector3(0, 0, Rotation);
            }

            return obj;
        }
    }
}
