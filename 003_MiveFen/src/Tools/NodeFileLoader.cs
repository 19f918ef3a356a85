/*
 * Builds a node tree from a node file in stages through the base loader's package list. Each
 * constructor queues one "FILE" package. Handling that package reads the file's NodePackages and
 * queues one TEMPLATE or OBJECT package per entry, carrying its index. Each OBJECT package creates
 * a node through CreateObject: the first becomes LoadedNode, and later ones are attached under the
 * node named by their dotted NodeID's parent path. FinishLoad attaches the result to AttachToNode.
 * CreateObject is virtual and returns null in this class, so the OBJECT stage depends on an
 * override that returns real nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.GameObjects;
using MiveFen.Managers;

namespace MiveFen.Tools
{
    public class NodeFileLoader : MiveFen_Loader
    {
        private MiveFen_Node m_attachToNode;
        public MiveFen_Node AttachToNode
        {
            get { return m_attachToNode; }
        }
        private MiveFen_Node m_loadedNode;
        public MiveFen_Node LoadedNode
        {
            get { return m_loadedNode; }
            set { m_loadedNode = value; }
        }
        private string m_content = "Content";
        private List<NodePackage> m_nodePackages;
        public List<NodePackage> NodePackages
        {
            get { return m_nodePackages; }
            set { m_nodePackages = value; }
        }

        public NodeFileLoader(MiveFen_Node attachTo, string filePath, string content)
        {
            m_attachToNode = attachTo;
            m_content = content;
            // This constructor reads through the given content key. The other overload passes
            // fromContent to the base and keeps the "Content" key.
            FromContent = true;
            LoadPackage p = new LoadPackage();
            p.AssetName = filePath;
            p.LoadMessage = "Loading " + filePath;
            p.Type = "FILE";
            PackageList.Add(p);
        }

        public NodeFileLoader(MiveFen_Node attachTo, string filePath, bool fromContent) : base(fromContent)
        {
            m_attachToNode = attachTo;
            LoadPackage p = new LoadPackage();
            p.AssetName = filePath;
            p.LoadMessage = "Loading " + filePath;
            p.Type = "FILE";
            PackageList.Add(p);
        }

        public override void Init()
        {
            
        }

        public override void HandleLoad(LoadPackage package)
        {
            switch (package.Type)
            {
                case "FILE":
                    if (FromContent)
                        m_nodePackages = ManagerManager.FileManager.LoadNodePackageFromContent(package.AssetName, m_content);
                    else
                        m_nodePackages = ManagerManager.FileManager.LoadNodePackage(package.AssetName);

                    // i records each entry's position in m_nodePackages, so a later OBJECT package
                    // can find its NodePackage by Index.
                    int i = 0;
                    foreach (NodePackage p in m_nodePackages)
                    {
                        LoadPackage lP = new LoadPackage();
                        lP.Index = i;
                        // Any InternalType containing "TEMPLATE" is queued as TEMPLATE. No case
                        // below handles that type, so such packages reach default and do nothing.
                        if (p.InternalType.Contains("TEMPLATE"))
                        {
                            lP.Type = "TEMPLATE";
                        }
                        else
                        {
                            lP.Type = "OBJECT";
                        }

                        lP.LoadMessage = "CREATING " + p.NodeID;
                        PackageList.Add(lP);
                        i++;
                    }
                    break;
                case "OBJECT":
                    MiveFen_Node obj = CreateObject(m_nodePackages[package.Index]);
                    // The first OBJECT created becomes the root, and later entries are placed
                    // relative to it. The file's first non-template entry must therefore be the
                    // root, and each parent must come before its children.
                    if (m_loadedNode == null)
                    {
                        m_loadedNode = obj;
                        return;
                    }
                    // Cuts off the last dotted segment to get the parent path: "root.arm.hand"
                    // becomes "root.arm". A NodeID with no '.' makes LastIndexOf return -1, and
                    // Remove then throws ArgumentOutOfRangeException.
                    string makePathFromStart = obj.NodeID.Remove(obj.NodeID.LastIndexOf('.'), (obj.NodeID.Length - obj.NodeID.LastIndexOf('.')));
                    MiveFen_Node attachTo = m_loadedNode.Traverse(makePathFromStart);
                    // Strips the parent's ID and the dot to get the child's relative name. With
                    // attachTo.NodeID "root.arm", the ID "root.arm.hand" becomes "hand".
                    attachTo.AddNodeObjectToChildren(obj, obj.NodeID.Remove(0, attachTo.NodeID.Length + 1));
                    break;
                default:
                    break;

            }
        }
        public virtual void FinishLoad()
        {
            // When the loaded root has the same ID as the target node, its children are moved onto
            // the target instead of nesting a duplicate. For example, "level.box" is added under
            // "level" as "box". LoadedNode must be non-null here, which needs at least one OBJECT
            // entry.
            if (this.LoadedNode.NodeID == this.AttachToNode.NodeID)
            {
                for (int i = 0; i < this.LoadedNode.NrOfChildren; i++)
                {
                    MiveFen_Node n = this.LoadedNode.GetNodeObjectFromChildrenAtIndex(i);
                    this.AttachToNode.AddNodeObjectToChildren(n, n.NodeID.Remove(0, this.AttachToNode.NodeID.Length + 1));
                }
            }
            else
            {
                // Otherwise the whole loaded tree is attached as a single child of the target
                // node.
                this.AttachToNode.AddNodeObjectToChildren(this.LoadedNode);
            }
        }

        public virtual MiveFen_Node CreateObject(NodePackage pack)
        {
            // Returns null in this class, so the OBJECT case in HandleLoad works only with an
            // override that returns a node.
            return null;
        }

    }
}
