/*
 * Saves a node tree as a flat list of NodePackage records in XML and loads such lists back, either
 * from a file or from a string asset in a content manager. CollectNodePackage walks the tree
 * depth-first, recording each parent before its children, and the order of the list follows that
 * walk. Loading returns only the records; turning them back into nodes is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using MiveFen.GameObjects;
using MiveFen.Graphics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
namespace MiveFen.Managers
{
    /// <summary>
    /// XmlSerializer writes the public fields of this struct. A field that is added or renamed
    /// changes the XML, and files saved earlier may then no longer match.
    /// </summary>
    [Serializable]
    public struct NodePackage
    {
        public String InternalType;
        public String Type;
        public String NodeID;
        public Vector3 Position;
        public Vector3 Scale;
        public Vector3 Rotation;
        public int SpriteWidth;
        public int SpriteHeight;
        /// <summary>
        /// Origin and the sprite fields hold their reset values for nodes that are not
        /// MiveFen_2D_Object.
        /// </summary>
        public OriginStates Origin;
        public float Depth;
        public string Tag;
        /// <summary>
        /// A freshly created struct has null strings, so ResetValues gives every field a defined
        /// value before CollectNodePackage fills it.
        /// </summary>
        public void ResetValues()
        {
            InternalType = string.Empty;
            Type = string.Empty;
            NodeID = string.Empty;
            Position = Vector3.Zero;
            Scale = Vector3.Zero;
            Rotation = Vector3.Zero;
            SpriteWidth = 0;
            SpriteHeight = 0;
            Origin = OriginStates.MIDDLE;
            Depth = 0.0f;
            Tag = string.Empty;

        }
    }
    public class MiveFen_FileManager
    {
        public MiveFen_FileManager()
        {
            ManagerManager.LogManager.Log("FileManager created.");
        }

        public void SaveNodePackages(MiveFen_Node node, string filePath)
        {
            List<NodePackage> packages = new List<NodePackage>();
            packages = CollectNodePackage(node,packages);


            SaveNodePackages(packages, filePath);
            ManagerManager.LogManager.Log("Saved node package at: " + filePath);
        }
        public void SaveNodePackages(List<NodePackage> packages, string filePath)
        {
            // ".npf" is always appended here, but LoadNodePackage does not add it, so a path given
            // for loading must already include the extension.
            string file = filePath + ".npf";

            // File.Create overwrites any existing file at that path.
            FileStream stream = File.Create(file);

            XmlSerializer serializer = new XmlSerializer(typeof(List<NodePackage>));
            serializer.Serialize(stream, packages);
            stream.Close();

            ManagerManager.LogManager.Log("Saved node package at: " + filePath);
        }
        public List<NodePackage> LoadNodePackage(string pathToFile)
        {
            // A missing file is logged and then raised as an exception, so the return value is
            // never null.
            if (File.Exists(pathToFile))
            {
                FileStream stream = File.Open(pathToFile, FileMode.Open, FileAccess.Read);
                XmlSerializer serializer = new XmlSerializer(typeof(List<NodePackage>));
                List<NodePackage> packages = (List<NodePackage>)serializer.Deserialize(stream);
                stream.Close();
                ManagerManager.LogManager.Log("Node package loaded at: " + pathToFile);
                return packages;
                
            }
            else
            {
                ManagerManager.LogManager.Log("Attempt to load node package at " + pathToFile + " failed");
                throw new Exception("NodePackage load failed");
            }
        }
        public List<NodePackage> LoadNodePackageFromContent(string fileName)
        {
            // The asset must load as a string that holds the XML of a List<NodePackage>; this
            // overload uses the game's default content manager.
            string xmlString = ManagerManager.GameManager.Content.Load<string>(fileName);

            XmlReader reader = XmlReader.Create(new StringReader(xmlString));
            XmlSerializer serializer = new XmlSerializer(typeof(List<NodePackage>));


            List<NodePackage> packages = (List<NodePackage>)serializer.Deserialize(reader);
            reader.Close();
            ManagerManager.LogManager.Log("Loaded node package from content. Name = " + fileName);


            return packages;
        }
        public List<NodePackage> LoadNodePackageFromContent(string fileName, string contentName)
        {
            // Same as the overload above, but it loads the asset through the content manager
            // registered under contentName.
            string xmlString = ManagerManager.ContentManager.GetContentManagerWithKey(contentName).Load<string>(fileName);
            XmlReader reader = XmlReader.Create(new StringReader(xmlString));
            XmlSerializer serializer = new XmlSerializer(typeof(List<NodePackage>));
            List<NodePackage> packages = (List<NodePackage>)serializer.Deserialize(reader);
            reader.Close();
            ManagerManager.LogManager.Log("Loaded node package from content. Name = " + fileName);


            return packages;
        }

        public List<NodePackage> CollectNodePackage(MiveFen_Node node, List<NodePackage> collection)
        {

            // The packages are created one per node in a pre-order walk. Example: a root with
            // children A and B, where A has child C, yields the order root, A, C, B.
            NodePackage package = new NodePackage();
            package.ResetValues();

            package.InternalType = SetInternalType(node);
            package.Type = node.Type;
            package.NodeID = node.NodeID;
            package.Position = node.Position;
            package.Scale = node.Scale;
            package.Rotation = node.Rotation;
            // Sprite size, alignment and depth are copied only for 2D objects. For other nodes
            // these fields keep the values ResetValues gave them.
            if (node is MiveFen_2D_Object)
            {
                MiveFen_2D_Object node2D = (MiveFen_2D_Object)node;
                package.SpriteWidth = node2D.Sprite.Width;
                package.SpriteHeight = node2D.Sprite.Height;
                package.Origin = node2D.Sprite.Alignment;
                package.Depth = node2D.Sprite.Depth;
            }
            ManagerManager.LogManager.Log("Collected node package from node "+ package.NodeID + " of type " + package.Type);
            collection.Add(package);

            // The recursion adds to the same list that was passed in, so the returned list is also
            // the caller's own list.
            for (int i = 0; i < node.NrOfChildren; i++)
            {
                CollectNodePackage(node.GetNodeObjectFromChildrenAtIndex(i), collection);
            }

            return collection;
        }
        /// <summary>
        /// Returns only one of two marker strings, for a 2D object or for any other node, recorded
        /// so a loader can tell them apart.
        /// </summary>
        public virtual string SetInternalType(MiveFen_Node node)
        {
            if (node is MiveFen_2D_Object)
            {
                return "MiveFen_2D_Object";
            }
            else
            {
                return "MiveFen_node";
            }
        }
    }
}
