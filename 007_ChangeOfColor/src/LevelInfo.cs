/*
 * Serializable description of a level. LevelInfo.GatherInfo records a LevelScene's background,
 * vertical bounds and room. It then walks the graphics node's children and then the level item
 * node's children, storing a GameObjectInfo and a SpriteInfo for each, and finally stores a
 * BinderInfo for each of the scene's binders. BinderInfo keeps a joint's type, tuning values,
 * anchors and the node ids of the objects it connects.
 */
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;

namespace ChangeOfColor
{

    [System.Serializable]
    public struct LevelInfo
    {
        public string BackgroundTexture;

        public float UpperBounds;
        public float LowerBounds;

        public List<GameObjectInfo> SceneObjects;
        public List<SpriteInfo> Sprites;

        public List<BinderInfo> Binders;

        public Rectangle Room;

        /// <summary>
        /// Gathers the info of the scene,
        /// its objects, sprites and binders.
        /// </summary>
        /// <param name="scene">The scene we wish to gather info from</param>
        public void GatherInfo(LevelScene scene)
        {
            BackgroundTexture = scene.Background.Texture;

            UpperBounds = scene.UpperBounds;
            LowerBounds = scene.LowerBounds;

            Room = scene.Room;

            // create the lists
            SceneObjects = new List<GameObjectInfo>();
            Sprites = new List<SpriteInfo>();
            Binders = new List<BinderInfo>();

            // GATHER OBJECTS INFO
            int index = 0;

            // Objects and sprites are appended in step, so the n-th object entry and the n-th
            // sprite entry come from the same scene object.
            for (int i = 0; i < scene.GraphicsNode.NrOfChildren; i++)
            {
                BaseObject obj = scene.GraphicsNode.GetNodeObjectFromChildrenAtIndex(i) as BaseObject;
                
                GameObjectInfo objInfo = new GameObjectInfo();

                objInfo.GatherInfo(obj);

                SceneObjects.Add(objInfo);

                SpriteInfo sprite = new SpriteInfo();

                sprite.GatherInfo(obj.Sprite);

                objInfo.ObjectInfo.SpriteIndex = index;

                Sprites.Add(sprite);
            }

            // Level items follow the graphics children in both lists, keeping the two lists
            // aligned.
            for (int j = 0; j < scene.LevelItemNode.NrOfChildren; j++)
            {
                BaseObject obj = scene.LevelItemNode.GetNodeObjectFromChildrenAtIndex(j) as BaseObject;

                GameObjectInfo objInfo = new GameObjectInfo();

                objInfo.GatherInfo(obj);

                SceneObjects.Add(objInfo);

                SpriteInfo sprite = new SpriteInfo();

                sprite.GatherInfo(obj.Sprite);

                objInfo.ObjectInfo.SpriteIndex = index;

                Sprites.Add(sprite);
            }

            //// GATHER BINDERS INFO
            for (int i = 0; i < scene.Binders.Count; i++)
            {
                BinderInfo binInfo = new BinderInfo();

                binInfo.GatherInfo(scene.Binders[i]);

                Binders.Add(binInfo);
            }
        }
    }

    [System.Serializable]
    public struct BinderInfo
    {
        public string ID;

        public BinderType Type;

        public string AttachPoint1ID;
        public string AttachPoint2ID;

        public float Softness;
        public float BiasFactor;

        public Vector2 AnchorPosition1;
        public Vector2 AnchorPosition2;

        public float Min;
        public float Max;

        /// <summary>
        /// Copies the fields shared by every binder type; which attach ids are filled depends on
        /// the type.
        /// </summary>
        public void GatherInfo(Binder binder)
        {
            Type = binder.BinderType;
            ID = binder.Id;
            Softness = binder.Softness;
            BiasFactor = binder.BiasFactor;

            AnchorPosition1 = binder.AnchorPosition1;
            AnchorPosition2 = binder.AnchorPosition2;

            Min = binder.Min;
            Max = binder.Max;

            // Two-body joints and springs record both attached objects. The fixed types record
            // only the first and leave AttachPoint2ID at its prior value, which is null in a new
            // struct. A type not listed here records neither id.
            switch (Type)
            {
                case BinderType.ANGLE_JOINT:
                case BinderType.REVOLUTE_JOINT:
                case BinderType.PIN_JOINT:
                case BinderType.SLIDER_JOINT:
                case BinderType.WELD_JOINT:
                case BinderType.ANGLE_SPRING:
                    AttachPoint1ID = binder.AttachObject1.NodeID;
                    AttachPoint2ID = binder.AttachObject2.NodeID;
                    break;
                case BinderType.FIXED_ANGLE_JOINT:
                case BinderType.FIXED_REVOLUTE_JOINT:
                case BinderType.FIXED_ANGLE_SPRING:
                    AttachPoint1ID = binder.AttachObject1.NodeID;
                    break;
            }
        }
    }
}
