/*
 * Stores a decorated tree's ornaments and tinsel with positions relative to the tree, and saves or
 * loads them as XML in a per-slot file. Register calls add entries one at a time, SaveData
 * serializes the whole object, and LoadData replaces both lists with what was read. The Get
 * methods read entries back by index.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace TreeDecorator
{
    /// <summary>
    /// A decorated tree as it is saved: each ornament and locked tinsel with its place relative
    /// to the tree. Written to and read from treeDefinition{slot}.sav in the storage container.
    /// </summary>
    public class Tree
    {
        public struct OrnamentData
        {
            public int Id;
            /// <summary>
            /// Where the ornament hangs from, relative to the tree.
            /// </summary>
            public Vector2 Position;
            /// <summary>
            /// The longer side of its size.
            /// </summary>
            public float Scale;
            public bool DangleMode;
        }

        public struct TinselData
        {
            public int Id;
            public Vector2 Start;
            public Vector2 End;
        }

        /// <summary>
        /// The lists are public fields so that XmlSerializer writes and reads them.
        /// </summary>
        public List<OrnamentData> Ornaments = new List<OrnamentData>();
        public List<TinselData> Tinsels = new List<TinselData>();

        public void RegisterOrnament(Ornament o, Vector2 treePosition)
        {
            OrnamentData d = new OrnamentData();
            d.Id = o.GetGraphicId();
            // Subtracting the tree position makes the stored value relative; an ornament hanging
            // at (700,300) on a tree at (640,100) is stored as (60,200).
            d.Position = o.GetHangingPosition() - treePosition;
            // Keeps the larger component of GrowSize, so a size of (30,45) is stored as 45.
            d.Scale = System.Math.Max(o.GrowSize().X, o.GrowSize().Y);
            d.DangleMode = o.DangleMode;
            Ornaments.Add(d);
        }

        public void RegisterTinsel(Tinsel t, Vector2 treePosition)
        {
            TinselData d = new TinselData();
            d.Id = t.GetGraphicId();
            d.Start = t.GetStartPosition() - treePosition;
            d.End = t.GetEndPosition() - treePosition;
            Tinsels.Add(d);
        }

        private static string FileName(StorageContainer container, int slot)
        {
            // Slot 2, for example, gives treeDefinition2.sav inside the container's folder.
            return Path.Combine(container.Path, "treeDefinition" + slot + ".sav");
        }

        public void SaveData(StorageDevice device, int slot)
        {
            // SaveData opens its own container and disposes of it after the file is closed.
            StorageContainer container = device.OpenContainer("ChristmasTreeStorage");
            // Create, so the time stamp of an older save is renewed.
            using (FileStream file = File.Open(FileName(container, slot), FileMode.Create))
            {
                new XmlSerializer(typeof(Tree)).Serialize(file, this);
            }
            container.Dispose();
        }

        /// <summary>
        /// The caller passes the container and keeps ownership of it. FileMode.Open throws if the
        /// slot was never saved.
        /// </summary>
        public void LoadData(StorageDevice device, StorageContainer container, int slot)
        {
            Tree tree;
            using (FileStream file = File.Open(FileName(container, slot), FileMode.Open))
            {
                tree = (Tree)new XmlSerializer(typeof(Tree)).Deserialize(file);
            }
            // The loaded lists replace the current ones, so anything registered before loading is
            // dropped.
            Ornaments = tree.Ornaments;
            Tinsels = tree.Tinsels;
        }

        public int GetOrnamentCount()
        {
            return Ornaments.Count;
        }

        public int GetOrnamentId(int i)
        {
            return Ornaments[i].Id;
        }

        public Vector2 GetOrnamentPos(int i)
        {
            return Ornaments[i].Position;
        }

        public float GetOrnamentScale(int i)
        {
            return Ornaments[i].Scale;
        }

        public bool GetOrnamentMode(int i)
        {
            return Ornaments[i].DangleMode;
        }

        public int GetTinselCount()
        {
            return Tinsels.Count;
        }

        public int GetTinselId(int i)
        {
            return Tinsels[i].Id;
        }

        public Vector2 GetTinselStart(int i)
        {
            return Tinsels[i].Start;
        }

        public Vector2 GetTinselEnd(int i)
        {
            return Tinsels[i].End;
        }
    }
}
