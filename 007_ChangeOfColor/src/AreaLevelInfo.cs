/*
 * Plain value snapshots of animations, sprites and game objects, nested so that an ObjectInfo
 * holds a SpriteInfo, which holds a list of AnimationInfo. Each GatherInfo copies settings out of
 * a live engine object and cascades down that nesting. Each Setup method pushes the stored
 * settings into an object the caller has created, then returns it. Database serializes these
 * snapshots to XML files and rebuilds objects from them, so the fields kept here are what survives
 * a save and load.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MiveFen.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.Graphics;
using MiveFen;
using MiveFen_Physics2D;

namespace ChangeOfColor
{   
    [Serializable]
    public struct AnimationInfo
    {
        public string Name;
        public string SpritesheetPath;
        public int NrFrames;
        public int FPS;
        public int FrameWidth;
        public int FrameHeight;
        public bool IsLoop;

        public void GatherInfo(Animation animation)
        {
            Name = animation.Name;
            SpritesheetPath = animation.SpriteSheetPath;
            NrFrames = animation.NrFrames;
            FPS = animation.FPS;
            FrameWidth = animation.FrameWidth;
            FrameHeight = animation.FrameHeight;
            IsLoop = animation.IsLoop;
        }

        /// <summary>
        /// Name is not passed to the engine here; SpriteInfo.SetupSprite uses it as the key under
        /// which the animation is added.
        /// </summary>
        public Animation SetupAnimation(string content,Animation animation)
        {
            animation.SetupAnimation(content, SpritesheetPath, FrameWidth, FrameHeight, NrFrames, FPS, IsLoop);

            return animation;
        }
    };

    [Serializable]
    public struct SpriteInfo
    {
        public int NrAnimations;
        public SpriteEffects Effect;
        public List<AnimationInfo> Animations;

        /// <summary>
        /// Sets NrAnimations and the Animations list to the same count, which SetupSprite depends
        /// on.
        /// </summary>
        public void GatherInfo(MiveFen_Sprite sprite)
        {
            NrAnimations = sprite.NrOfAnimations;
            Effect = sprite.Effect;
            Animations = new List<AnimationInfo>();
            for (int i = 0; i < sprite.NrOfAnimations; i++)
            {
                AnimationInfo aInfo = new AnimationInfo();
                Animation animation = new Animation();
                sprite.GetAnimationAtIndex(i,out animation);

                aInfo.GatherInfo(animation);
                Animations.Add(aInfo);
            }
        }

        /// <summary>
        /// Loops over NrAnimations rather than the list, so NrAnimations must not exceed
        /// Animations.Count or the indexing throws. Each animation is loaded from the content root
        /// and added under its stored name.
        /// </summary>
        public MiveFen_Sprite SetupSprite(string content, MiveFen_Sprite sprite)
        {
            sprite.Effect = Effect;
            for (int i = 0; i < NrAnimations; i++)
            {
                Animation anim = new Animation();
                anim = Animations[i].SetupAnimation(content, anim);
                sprite.AddAnimation(Animations[i].Name,anim);
            }

            return sprite;
        }
    };

    public struct ObjectInfo
    {
        public string Name;

        public SpriteInfo SpriteInfo;
        public int SpriteIndex;

        public float SpriteWidthModifier;
        public float SpriteHeightModifier;

        public bool isSquare;
        public bool isDangerous;

        public BodyType BodyType;
        public float BodyWidthModifier;
        public float BodyHeightModifier;
        public float Mass;
        public float Friction;
        public bool IsStatic;

        public void GatherInfo(BaseObject obj)
        {
            SpriteInfo spInfo = new SpriteInfo();
            spInfo.GatherInfo(obj.Sprite);
            this.SpriteInfo = spInfo;

            Name = obj.NodeID;
            // Starts at -1; Database.SaveLevelFile overwrites it with the object's position in the
            // level's object list.
            SpriteIndex = -1;

            SpriteWidthModifier = obj.SpriteWidthModifier;
            SpriteHeightModifier = obj.SpriteHeightModifier;

            isSquare = obj.IsSquare;
            isDangerous = obj.IsDangerous;

            BodyType = obj.BodyType;
            BodyWidthModifier = obj.BodyWidthModifier;
            BodyHeightModifier = obj.BodyHeightModifier;
            Mass = obj.Mass;
            Friction = obj.Friction;
            IsStatic = obj.IsStatic;
        }

        /// <summary>
        /// A new sprite is built only when the object's current sprite has no shader, and it is
        /// switched to the animation named BASE. Any exception in that step, such as from a null
        /// Sprite, is swallowed, so the name, flags and body are still applied.
        /// </summary>
        public BaseObject SetupObject(string content, FarseerGames.FarseerPhysics.PhysicsSimulator physics, BaseObject obj)
        {
            try
            {
                if (obj.Sprite.Shader == null)
                {
                    MiveFen_Sprite sprite = new MiveFen_Sprite();
                    sprite = SpriteInfo.SetupSprite(content, sprite);
                    sprite.ChangeAnimation("BASE");

                    obj.Sprite = sprite;
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }

            obj.NodeID = Name;

            obj.IsSquare = isSquare;
            obj.IsDangerous = isDangerous;

            obj.SetupSprite(SpriteWidthModifier, SpriteHeightModifier);

            // A physics body, and with it Friction, is created only when a body type other than
            // None was stored.
            if (BodyType != BodyType.None)
            {
                obj.InitAsCustomShape(physics, BodyType, BodyWidthModifier, BodyHeightModifier, Mass, IsStatic);
                obj.Friction = Friction;
            }

            return obj;
        }
    }
}
