/*
 * Keeps two in-memory catalogues, sprites and objects, each mirrored as one XML file per entry:
 * .sif files under Database/SpriteDatabase and .oif files under Database/ObjectDatabase.
 * LoadDatabase fills both dictionaries from those folders, add, replace and remove change a
 * dictionary and its file together, and the Save methods rewrite every entry's file. Lookups turn
 * stored snapshots back into live sprites and objects through SpriteInfo and ObjectInfo. Most
 * failures are logged and swallowed rather than thrown, so callers learn of them from null results
 * or from missing entries or files. Separately, it reads the level order list and writes a scene
 * snapshot to a level file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using MiveFen.Graphics;
using MiveFen;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework.Graphics;
using MiveFen_Physics2D;
using FarseerGames.FarseerPhysics.Collisions;
using MiveFen.GameObjects;

namespace ChangeOfColor
{
    public static class Database
    {
        #region LevelOrder

        /// <summary>
        /// Returns the non-empty lines of LevelOrder.txt in file order, skipping those that start
        /// with //. When the file does not exist, an empty one is created and null is returned, so
        /// callers must handle null as well as an empty list.
        /// </summary>
        public static List<string> LoadLevelOrderFile()
        {
            string path = "LevelOrder.txt";

            if (File.Exists(path))
            {
                StreamReader reader = new StreamReader(path);
                
                List<string> levels = new List<string>();

                while(!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line != string.Empty && line.Substring(0, 2) != "//")
                    {
                        levels.Add(line);
                    }
                }

                return levels;
            }
            else
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(path, false);
                sw.AutoFlush = true;
                sw.Close();
                return null;
            }

        }

        #endregion

        #region Database Load and Unload

        /// <summary>
        /// Loads sprites first, then objects. The dictionaries are not cleared, so a second call
        /// logs every already-present file as a failed load and keeps the earlier entries.
        /// </summary>
        public static void LoadDatabase(string content)
        {
            LoadSpriteDatabase(content,Path.Combine(m_databaseRootName, m_spriteDatabaseName));
            LoadObjectDatabase(content, Path.Combine(m_databaseRootName, m_objectDatabaseName)); 
        }

        #endregion

        #region SpriteDatabase

        /// <summary>
        /// Tests presence by trying the indexer: a missing or null key throws, which is caught and
        /// turned into false.
        /// </summary>
        public static bool SpriteDatabaseContains(string key)
        {
            try
            {
                SpriteInfo info = m_sprites[key];
                
                return true;
            }
            catch(Exception e)
            {
                string text = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the name is absent, so check SpriteDatabaseContains
        /// first.
        /// </summary>
        public static SpriteInfo GetSpriteInfo(string name)
        {
            return m_sprites[name];
        }

        /// <summary>
        /// Builds a fresh sprite from the stored snapshot on each call; a missing name or a load
        /// failure is logged and yields null.
        /// </summary>
        public static MiveFen_Sprite GetSprite(string content, string name)
        {
            try
            {
                MiveFen_Sprite sprite = new MiveFen_Sprite();
                sprite = m_sprites[name].SetupSprite(content, sprite);

                return sprite;
            }
            catch(Exception e)
            {
                ManagerManager.LogManager.Log("Failed to collect sprite");
                ManagerManager.LogManager.Log(e.Message);
                return null;
            }
        }

        public static List<string> GetSpriteNames()
        {
            List<string> names = new List<string>();
            foreach (KeyValuePair<string,SpriteInfo> posInfo in m_sprites)
            {
                names.Add(posInfo.Key);
            }
            return names;
        }

         public static void AddSpriteToDatabase(string name, MiveFen_Sprite sprite)
         {
             SaveSpriteFileToDatabase(name, sprite);
         }

         public static void ReplaceSprite(string name, MiveFen_Sprite newSprite)
         {
             // A new sprite that cannot be gathered or written leaves no file; the old entry and
             // file are then put back and the caller is told.
             bool hadOld = SpriteDatabaseContains(name);
             // The old snapshot is captured before removal because RemoveSpriteFromDatabase drops
             // both the entry and its file.
             SpriteInfo oldInfo = hadOld ? m_sprites[name] : new SpriteInfo();
             RemoveSpriteFromDatabase(name);
             AddSpriteToDatabase(name, newSprite);
             string path = Path.Combine(Path.Combine(m_databaseRootName, m_spriteDatabaseName), name + ".sif");
             // SaveSpriteFileToDatabase logs and swallows its own errors, so the file's existence
             // is the only sign it succeeded. The Remove below clears any entry it added before
             // failing.
             if (!File.Exists(path))
             {
                 m_sprites.Remove(name);
                 if (hadOld)
                 {
                     m_sprites.Add(name, oldInfo);
                     SaveSpriteFile(path, oldInfo);
                 }
                 throw new IOException("Sprite file could not be written: " + path);
             }
         }

         /// <summary>
         /// Does nothing for an unknown name; otherwise removes the entry and deletes its .sif file
         /// if one exists.
         /// </summary>
         public static void RemoveSpriteFromDatabase(string name)
         {
             if (SpriteDatabaseContains(name))
             {
                 m_sprites.Remove(name);
                 string path = Path.Combine(m_databaseRootName, m_spriteDatabaseName);
                 path = Path.Combine(path, name + ".sif");
                 if (File.Exists(path))
                 {
                     File.Delete(path);
                 }
             }
         }

        /// <summary>
        /// Loads a sprite database
        /// </summary>
        /// <param name="folder">This folder must contain a number of xml files representing sprites</param>
        public static void LoadSpriteDatabase(string content, string folder)
        {
            try
            {
                // Directory.GetFiles returns paths that begin with the folder string as given,
                // which the name derivation below relies on.
                string[] paths = Directory.GetFiles(folder);
                XmlSerializer serializer = new XmlSerializer(typeof(SpriteInfo));
                foreach (string path in paths)
                {
                    try
                    {
                        FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read);
                        SpriteInfo spInfo;
                        try
                        {
                            spInfo = (SpriteInfo)serializer.Deserialize(stream);
                        }
                        finally
                        {
                            stream.Close();
                        }
                        // Example: folder Database/SpriteDatabase (23 characters) and file
                        // Database/SpriteDatabase/hero.sif give hero once the extension is
                        // stripped and 24 characters, the folder plus its separator, are removed.
                        string name = path.Replace(".sif", "");
                        name = name.Remove(0,folder.Length + 1);
                        // A name already in the dictionary makes Add throw; the inner catch logs
                        // it and moves on to the next file.
                        m_sprites.Add(name, spInfo);

                        ManagerManager.LogManager.Log("Sprite succefully added to database. Name: " + name);
                    }
                    catch(Exception exception)
                    {
                        ManagerManager.LogManager.Log("Loading of sprite file failed");
                        ManagerManager.LogManager.Log(exception.Message);
                    }
                }
            }
            catch(Exception e)
            {
                // Reached when the folder itself cannot be listed, for example when it does not
                // exist; the dictionary is left as it was.
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        public static void MergeSpriteDatabase(string otherFolder)
        {
 
        }

        public static void UnloadSpriteDatabase()
        {

        }

        /// <summary>
        /// Saves the sprite database to the database folder
        /// </summary>
        public static void SaveSpriteDatabase()
        {
            // Overwrites each entry's file with its in-memory snapshot. The folder is not created
            // here, so if it is missing every save fails and is logged.
            string path = Path.Combine(m_databaseRootName, m_spriteDatabaseName);
            foreach (KeyValuePair<string, SpriteInfo> spritePair in m_sprites)
            {
                string savePath = Path.Combine(path, spritePair.Key + ".sif");
                SaveSpriteFile(savePath, spritePair.Value);
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file; any failure is logged and not rethrown.
        /// </summary>
        private static void SaveSpriteFile(string filename, SpriteInfo info)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SpriteInfo));
            try
            {
                FileStream stream = File.Open(filename, FileMode.Create, FileAccess.Write);
                serializer.Serialize(stream, info);
                stream.Close();

                ManagerManager.LogManager.Log("Sprite file saved at: " + filename);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Saving of sprite file failed at sprite :" + filename);
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        /// <summary>
        /// The entry is added to the dictionary before the file is written. A name already present
        /// makes Add throw, so nothing is written, while a failure creating the file leaves the
        /// entry in memory without a file.
        /// </summary>
        private static void SaveSpriteFileToDatabase(string name, MiveFen_Sprite sprite)
        {
            string path = Path.Combine(m_databaseRootName, m_spriteDatabaseName);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path = Path.Combine(path,name + ".sif");
            
            XmlSerializer serializer = new XmlSerializer(typeof(SpriteInfo));

            SpriteInfo info = new SpriteInfo();
            try
            {
                info.GatherInfo(sprite);
                m_sprites.Add(name, info);
                FileStream stream = File.Create(path);
                serializer.Serialize(stream, info);
                stream.Close();

                ManagerManager.LogManager.Log("Sprite file saved at: " + path);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Saving of sprite file failed at sprite :" + path);
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        #endregion

        #region ObjectDatabase

        /// <summary>
        /// Uses the same indexer-and-catch presence test as SpriteDatabaseContains, over the object
        /// dictionary.
        /// </summary>
        public static bool ObjectDatabaseContains(string key)
        {
            try
            {
                ObjectInfo info = m_objects[key];

                return true;
            }
            catch (Exception e)
            {
                string text = e.Message;
                return false;
            }
        }

        public static ObjectInfo GetObjectInfo(string name)
        {
            return m_objects[name];
        }

        /// <summary>
        /// Removes before adding, since adding fails on a name that is still present. If the save
        /// then fails, the old entry and file stay removed and nothing is thrown.
        /// </summary>
        public static void ReplaceObject(string name, BaseObject newObject)
        {
            RemoveObjectFromDatabase(name);
            AddObjectToDatabase(name, newObject);
        }

        public static void RemoveObjectFromDatabase(string name)
        {
            if (ObjectDatabaseContains(name))
            {
                m_objects.Remove(name);
                string path = Path.Combine(m_databaseRootName, m_objectDatabaseName);
                path = Path.Combine(path, name + ".oif");
                if(File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Creates a new BaseObject and lets ObjectInfo.SetupObject load its sprite and, for a body
        /// type other than None, add a body to the given simulator. Failures are logged and return
        /// null.
        /// </summary>
        public static BaseObject GetObject(string content, PhysicsSimulator physics, string name)
        {
            try
            {
                BaseObject obj = new BaseObject();
                obj = m_objects[name].SetupObject(content,physics, obj);

                return obj;
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Failed to collect Object from database");
                ManagerManager.LogManager.Log(e.Message);
                return null;
            }
        }

        public static List<string> GetObjectNames()
        {
            List<string> names = new List<string>();
            foreach (KeyValuePair<string, ObjectInfo> objectPair in m_objects)
            {
                names.Add(objectPair.Key);
            }
            return names;
        }

        public static void AddObjectToDatabase(string name, BaseObject obj)
        {
            SaveObjectToDatabase(name, obj);
        }

        /// <summary>
        /// Loads an object database
        /// </summary>
        /// <param name="folder">This folder must contain a number of xml files representing objects</param>
        public static void LoadObjectDatabase(string content, string folder)
        {
            try
            {
                // As with sprites, the entry name is the file path with .oif removed and with the
                // folder prefix plus one separator character stripped.
                string[] paths = Directory.GetFiles(folder);
                XmlSerializer serializer = new XmlSerializer(typeof(ObjectInfo));
                foreach (string path in paths)
                {
                    try
                    {
                        FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read);
                        ObjectInfo objInfo;
                        try
                        {
                            objInfo = (ObjectInfo)serializer.Deserialize(stream);
                        }
                        finally
                        {
                            stream.Close();
                        }
                        string name = path.Replace(".oif", "");
                        name = name.Remove(0,folder.Length + 1);
                        // A duplicate name throws here and is logged by the inner catch, which
                        // skips the file.
                        m_objects.Add(name, objInfo);

                        ManagerManager.LogManager.Log("Object succefully added to database. Name: " + name);
                    }
                    catch (Exception exception)
                    {
                        ManagerManager.LogManager.Log("Loading of object file failed");
                        ManagerManager.LogManager.Log(exception.Message);
                    }
                }
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        public static void MergeObjectDatabase(string otherFolder)
        {

        }

        public static void UnloadObjectDatabase()
        {

        }

        /// <summary>
        /// Saves the object database to the database folder
        /// </summary>
        public static void SaveObjectDatabase()
        {
            // Rewrites every entry's .oif file; unlike SaveObjectToDatabase, it does not create
            // the folder first.
            string path = Path.Combine(m_databaseRootName, m_objectDatabaseName);
            foreach(KeyValuePair<string,ObjectInfo> objectPair in m_objects)
            {
                string savePath = Path.Combine(path,objectPair.Key + ".oif");
                SaveObjectFile(savePath, objectPair.Value);
            }
        }

        /// <summary>
        /// File.Create replaces any existing file; errors are logged and swallowed.
        /// </summary>
        public static void SaveObjectFile(string filename, ObjectInfo info)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ObjectInfo));
            try
            {
                FileStream stream = File.Create(filename);
                serializer.Serialize(stream, info);
                stream.Close();

                ManagerManager.LogManager.Log("Sprite file saved at: " + filename);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Saving of sprite file failed at sprite :" + filename);
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        public static void SaveObjectToDatabase(string name, BaseObject obj)
        {
            string path = Path.Combine(m_databaseRootName, m_objectDatabaseName);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path = Path.Combine(path, name + ".oif");

            XmlSerializer serializer = new XmlSerializer(typeof(ObjectInfo));

            ObjectInfo info = new ObjectInfo();
            try
            {
                info.GatherInfo(obj);

                // Adding before writing means a duplicate name throws before any file is touched.
                // A file error after this line leaves the entry in memory without a file.
                m_objects.Add(name, info);
                FileStream stream = File.Create(path);
                serializer.Serialize(stream, info);
                stream.Close();

                ManagerManager.LogManager.Log("Object file saved at: " + path);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Saving of object file failed at object :" + path);
                ManagerManager.LogManager.Log(e.Message);
            }
        }
        #endregion

        #region Level

        /// <summary>
        /// Writes the scene as a LevelInfo XML file at the given path; errors are logged, not
        /// thrown.
        /// </summary>
        public static void SaveLevelFile(string path, LevelScene scene)
        {
            try
            {
                LevelInfo levelInfo = new LevelInfo();
                levelInfo.GatherInfo(scene);

                //update sprite index for every object in scene
                for(int i = 0; i < levelInfo.SceneObjects.Count ; i++)
                {
                    // Sets each object's SpriteIndex to its position in SceneObjects, so the third
                    // object gets 2. The element is read, changed and stored back so the change
                    // lands in the list even when it holds value types.
                    GameObjectInfo gObjInfo = levelInfo.SceneObjects[i];
                    gObjInfo.ObjectInfo.SpriteIndex = i;
                    levelInfo.SceneObjects[i] = gObjInfo;
                }
              
                //open the file
                FileStream stream = File.Create(path);

                XmlSerializer serializer = new XmlSerializer(typeof(LevelInfo));
                serializer.Serialize(stream, levelInfo);

                stream.Close();

                ManagerManager.LogManager.Log("Saving of level file was succesfull at path: " + path);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Saving of level file failed at path: " + path);
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        public static bool LoadLevel(string content, string name, out LevelScene scene, out string currentAction)
        {
            scene = null;
            currentAction = string.Empty;
            return false;
        }
        #endregion

        /// <summary>
        /// A relative path, so both database folders resolve against the process's current working
        /// directory.
        /// </summary>
        static string m_databaseRootName = "Database";

        /// <summary>
        /// Keyed by file name without extension; the key is also used to rebuild the entry's file
        /// path.
        /// </summary>
        static Dictionary<string, SpriteInfo> m_sprites = new Dictionary<string, SpriteInfo>();
        static string m_spriteDatabaseName = "SpriteDatabase";

        static Dictionary<string, ObjectInfo> m_objects = new Dictionary<string, ObjectInfo>();
        static string m_objectDatabaseName = "ObjectDatabase";
    }
}
