/*
 * Loads a level in steps from a queue of load packages. The constructor queues one FILE package;
 * handling it deserializes the level's LevelInfo from XML, from a content manager or from disk,
 * then queues SCENE, BACKGROUND, one GAME_OBJECT per scene object, one BINDER per binder and
 * finally CALCULATE. That order matters: later packages use the Scene made by SCENE, and CALCULATE
 * needs every level item, the start and the goal in place. Any exception while handling a package
 * is logged and not rethrown.
 */
using System;
using System.IO;
using MiveFen.Graphics;
using MiveFen.GameObjects;
using MiveFen;
using MiveFen.Tools;
using System.Xml;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace ChangeOfColor
{
    public class LevelLoader : MiveFen_Loader
    {
        private LevelScene m_scene;
        private LevelInfo m_info;
        /// <summary>
        /// Key of the content manager used for the level file, the scene and every object and
        /// background it creates.
        /// </summary>
        private string m_content = string.Empty;

        public string Content
        {
            get { return m_content; }
            set { m_content = value; }
        }
        public LevelInfo Info
        {
            get { return m_info; }
            set { m_info = value; }
        }
        public LevelScene Scene
        {
            get { return m_scene; }
            set { m_scene = value; }
        }

        /// <summary>
        /// fromContent goes to the base class and decides in HandleLoad whether filename is read as
        /// a content asset or opened as a file path.
        /// </summary>
        public LevelLoader(string content, string filename, bool fromContent)
            : base(fromContent)
        {
            Content = content;
            LoadPackage filePackage = new LoadPackage();
            filePackage.AssetName = filename;
            filePackage.LoadMessage = "Loading level";
            filePackage.Type = "FILE";
            PackageList.Add(filePackage);
        }

        /// <summary>
        /// Handles one queued package by its Type string; unknown types are ignored.
        /// </summary>
        public override void HandleLoad(LoadPackage package)
        {
            try
            {
                switch (package.Type)
                {
                    case "FILE":
                        if (FromContent)
                            Info = LoadFileFromContent(Content, package.AssetName);
                        else
                            Info = LoadFileFromDisc(package.AssetName);
                        //Skapa scene
                        LoadPackage scenePackage = new LoadPackage();
                        // Queued ahead of the others because each later package reads or fills
                        // Scene.
                        scenePackage.Type = "SCENE";
                        scenePackage.LoadMessage = "Creating scene template";
                        PackageList.Add(scenePackage);

                        LoadPackage backgroundPackage = new LoadPackage();
                        backgroundPackage.Type = "BACKGROUND";
                        backgroundPackage.LoadMessage = "Creating background";
                        PackageList.Add(backgroundPackage);

                        //Skapa game objects
                        for (int i = 0; i < Info.SceneObjects.Count; i++)
                            PackageList.Add(CreatePackage(Info.SceneObjects[i], i));

                        //Skapa binders
                        if (Info.Binders != null)
                            for (int i = 0; i < Info.Binders.Count; i++)
                            {
                                LoadPackage binderPackage = new LoadPackage();
                                binderPackage.LoadMessage = "Loading binder " + i;
                                // Index points into Info.Binders for the BINDER case; binder
                                // packages are only queued when the level has a binder list.
                                binderPackage.Index = i;
                                binderPackage.Type = "BINDER";
                                PackageList.Add(binderPackage);
                            }

                        //Beräkna världsregler
                        LoadPackage calculatePackage = new LoadPackage();
                        // Queued last so world rules are computed after all objects exist.
                        calculatePackage.Type = "CALCULATE";
                        calculatePackage.LoadMessage = "Calculating world rules";
                        PackageList.Add(calculatePackage);
                        break;
                    case "SCENE":
                        Scene = CreateScene();
                        // Copies the level's bounds and room from the file onto the new scene.
                        Scene.UpperBounds = Info.UpperBounds;
                        Scene.LowerBounds = Info.LowerBounds;
                        Scene.Room = Info.Room;
                        break;
                    // Builds the scene object at package.Index. START, GOAL and the three beacon
                    // IDs get scene-made objects that keep their own sprite; any other ID gets a
                    // plain BaseObject. SetupObject then applies the file data, and the result
                    // goes under GraphicsNode when its body is static, otherwise under
                    // LevelItemNode.
                    case "GAME_OBJECT":

                        bool keepsOwnSprite = false;
                        GameObjectInfo loadInfo = Info.SceneObjects[package.Index];
                        //Skapa rätt gameobject
                        BaseObject obj = null;
                        if (loadInfo.NodeID == "START")
                        {
                            obj = Scene.CreateStart();
                            // The start object is placed but not drawn.
                            obj.ShouldDraw = false;
                            keepsOwnSprite = true;
                        }
                        else if (loadInfo.NodeID == "GOAL")
                        {
                            obj = Scene.CreateGoal();
                            (obj as Goal).SetupGoal(Content,false);
                            keepsOwnSprite = true;
                        }
                        else if (loadInfo.NodeID == "BEACON_GREEN" ||
                            loadInfo.NodeID == "BEACON_RED" ||
                            loadInfo.NodeID == "BEACON_BLUE")
                        {
                            obj = Scene.CreateBeacon(loadInfo.NodeID);
                            keepsOwnSprite = true;
                            // Beacons take their position straight from the file's object
                            // position.
                            obj.Body.Position = new Vector2(loadInfo.Position.X, loadInfo.Position.Y);
                        }
                        else
                        {
                            obj = new BaseObject();
                        }
                        // A SpriteIndex of -1 means no shared sprite; otherwise the sprite
                        // description is copied from Info.Sprites into this object's info before
                        // SetupObject reads it. Objects that keep their own sprite skip this.
                        if (loadInfo.ObjectInfo.SpriteIndex != -1 && !keepsOwnSprite)
                        {
                            loadInfo.ObjectInfo.SpriteInfo = Info.Sprites[loadInfo.ObjectInfo.SpriteIndex];
                        }
                        //Skriv över allt skapat
                        obj = loadInfo.SetupObject(Content, Scene.Physics, obj);
                        //Lägg till i rätt nod
                        if (obj.BodyType == MiveFen_Physics2D.BodyType.Static)
                            Scene.GraphicsNode.AddNodeObjectToChildren(obj, loadInfo.NodeID);
                        else
                            Scene.LevelItemNode.AddNodeObjectToChildren(obj, loadInfo.NodeID);

                        break;
                    case "BINDER":
                        Binder bin = new Binder();
                        BinderInfo bi = Info.Binders[package.Index];
                        // Binder.Init receives the finished scene and the binder's description
                        // from the file.
                        bin.Init(Scene, bi);
                        break;
                    case "CALCULATE":
                        // The activation distance becomes the largest sprite width or height among
                        // non-static level items, never below 10. Example: items of 40 by 20 and 8
                        // by 8 give 40; items all under 10 leave it at 10.
                        float maxLength = 10;
                        for (int i = 0; i < Scene.LevelItemNode.NrOfChildren; i++)
                        {
                            BaseObject go = Scene.LevelItemNode.GetNodeObjectFromChildrenAtIndex(i) as BaseObject;
                            float max = MathHelper.Max(go.Sprite.Width, go.Sprite.Height);
                            max *= 1f;
                            if (max > maxLength && !go.Body.IsStatic)
                                maxLength = max;

                        }

                        Scene.InactivityController.ActivationDistance = maxLength;
                        Vector3 difference = Scene.Goal.Position - Scene.Start.Position;
                        // Straight-line distance between the positions of Scene.Start and
                        // Scene.Goal.
                        Scene.StartToGoalLength = difference.Length();

                        break;
                    case "BACKGROUND":
                        // If the level's background texture fails to load, a fixed default
                        // background is used instead; either way it is added under WorldNode.
                        try
                        {
                            Scene.Background = new Background(Content,Info.BackgroundTexture);

                            Scene.Background.SetupBackground();
                            Scene.WorldNode.AddNodeObjectToChildren(Scene.Background);
                        }
                        catch (Exception e)
                        {
                            e.Message.ToString();
                            ManagerManager.LogManager.Log("Background not set for level, stepping back to standard");
                            Scene.Background = new Background(Content,"Textures/Backgrounds/Red_and_Wolf_by_MelraVel");

                            Scene.Background.SetupBackground();
                            Scene.WorldNode.AddNodeObjectToChildren(Scene.Background);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged here; this handler leaves the remaining queued packages
                // in place.
                ManagerManager.LogManager.Log("Loading of level failed");
                ManagerManager.LogManager.Log(ex.Message);
            }
        }

        /// <summary>
        /// Makes the GAME_OBJECT package for one scene object; the index is what HandleLoad uses to
        /// find that object in Info.SceneObjects.
        /// </summary>
        public virtual LoadPackage CreatePackage(GameObjectInfo info, int index)
        {
            LoadPackage objectPackage = new LoadPackage();
            objectPackage.LoadMessage = "Loading " + info.ObjectInfo.Name;
            objectPackage.Index = index;
            objectPackage.Type = "GAME_OBJECT";
            return objectPackage;
        }

        /// <summary>
        /// Deserializes the whole file as a LevelInfo with XmlSerializer.
        /// </summary>
        protected LevelInfo LoadFileFromDisc(string filename)
        {
            FileStream info = File.Open(filename, FileMode.Open, FileAccess.Read);
            XmlSerializer ser = new XmlSerializer(typeof(LevelInfo));
            LevelInfo l = (LevelInfo)ser.Deserialize(info);
            info.Close();
            return l;
        }
        protected LevelInfo LoadFileFromContent(string content,string filename)
        {
            // The level asset is loaded as a plain string of XML and parsed through a
            // StringReader.
            string xml = ManagerManager.ContentManager.GetContentManagerWithKey(content).Load<string>(filename);

            XmlReader r = XmlReader.Create(new System.IO.StringReader(xml));

            XmlSerializer ser = new XmlSerializer(typeof(LevelInfo));
            LevelInfo l = (LevelInfo)ser.Deserialize(r);
            r.Close();
            return l;
        }

        public virtual LevelScene CreateScene()
        {
            // ContentName carries the loader's content key into the scene.
            LevelScene ls = new LevelScene();
            ls.ContentName = Content;
            return ls;
        }
        /// <summary>
        /// Returns new Goal and Start objects; HandleLoad itself gets these through
        /// Scene.CreateGoal and Scene.CreateStart.
        /// </summary>
        public virtual BaseObject CreateGoal()
        {
            return new Goal();
        }
        public virtual BaseObject CreateStart()
        {
            return new Start();
        }
    }
}
