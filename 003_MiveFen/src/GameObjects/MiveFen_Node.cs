using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.GameObjects
{
    /// <summary>
    /// A node of the scene tree. Its NodeID is the parent's NodeID, a dot, and its key in the
    /// parent's child dictionary, so a root child might be "ROOT_3D.0" and its child "ROOT_3D.0.2".
    /// </summary>
    public class MiveFen_Node
    {
        private string m_type = string.Empty;

        //Node Variables
        private string m_nodeID = string.Empty;
        private MiveFen_Node m_parent;
        private Dictionary<string, MiveFen_Node> m_children = new Dictionary<string, MiveFen_Node>();
        /// <summary>
        /// Next automatic key for AddNodeObjectToChildren. It only ever grows, so keys of removed
        /// children are not reused.
        /// </summary>
        private int m_childrenIdCounter = 0;
        /// <summary>
        /// When set, the parent drops this node during its next Update and then calls AfterRemove
        /// on it.
        /// </summary>
        private bool m_remove = false;

        //Transform Variables
        private Matrix m_globalMatrix = Matrix.Identity;
        private Matrix m_localMatrix = Matrix.Identity;
        private Vector3 m_position = Vector3.Zero;
        private Vector3 m_scale = Vector3.One;
        private Vector3 m_rotation = Vector3.Zero;
        /// <summary>
        /// Accumulated Z rotation in degrees, the parent's Rotation2D plus this node's Rotation.Z.
        /// It is refreshed in Update only for nodes that have a parent.
        /// </summary>
        private float m_2DRotation = 0;

        //Drawable Variables
        private float m_2dDepth = 0f;



        //******************************************************************
        //Properties
        //******************************************************************
        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string NodeID
        {
            get { return m_nodeID; }
            set { m_nodeID = value; }
        }

        public MiveFen_Node Parent
        {
            get { return m_parent; }
        }

        public MiveFen_Game GameManager
        {
            get { return ManagerManager.GameManager; }
        }

        public virtual int NrOfChildren
        {
            get { return m_children.Count; }
        }

        public virtual bool Remove
        {
            get { return m_remove; }
            set { m_remove = value; }
        }
        //Transform Properties
        //******************************************************************
        public Matrix GlobalMatrix
        {
            get { return m_globalMatrix; }
            set { m_globalMatrix = value; }
        }

        public Matrix LocalMatrix
        {
            get { return m_localMatrix; }
            set { m_localMatrix = value; }
        }

        public virtual Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        public virtual Vector3 Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }

        public virtual Vector3 Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }

        public float Rotation2D
        {
            get { return m_2DRotation; }
        }

        //******************************************************************
        //Drawable Properties
        //******************************************************************
        public virtual float Depth2D
        {
            get { return m_2dDepth; }
            set { m_2dDepth = value; }
        }
        //******************************************************************
        //Constructor and Init
        //******************************************************************
        public MiveFen_Node()
        {
            Init();
        }

        /// <summary>
        /// Root constructor. The fixed ids "ROOT_3D" and "ROOT_2D" become the prefix of every
        /// descendant's NodeID.
        /// </summary>
        public MiveFen_Node(bool is3D)
        {
            if (is3D)
                m_nodeID = "ROOT_3D";
            else
                m_nodeID = "ROOT_2D";

            Init();
        }

        //******************************************************************
        //Child Node Manipulation
        //******************************************************************

        /// <summary>
        /// Adds an object to the child list. Will mark it with curret ID in the dictionary
        /// and increment thenb ID variable. Will call NewParentSet to change the nodeID
        /// of the new child to represent it's new hierarcical position.
        /// </summary>
        /// <param name="obj"> Object to add to dictionary</param>
        public virtual void AddNodeObjectToChildren(MiveFen_Node obj)
        {
            try
            {
                // Dictionary.Add throws when the counter key is already taken, for example after a
                // child was added under that key by the id overload. The catch then bumps the
                // counter and retries until a free key is found.
                m_children.Add("" + m_childrenIdCounter, obj);
                obj.LocalMatrix = obj.LocalMatrix * this.LocalMatrix;
            }
            catch (Exception e)
            {
                // The recursive call does the parenting and increments the counter itself, so this
                // path returns without running the lines after the try.
                m_childrenIdCounter += 1;
                AddNodeObjectToChildren(obj);
                obj.CalculateLocalMatrix();
                obj.LocalMatrix = this.GlobalMatrix * obj.LocalMatrix;
                return;
            }

            // This runs only when the Add succeeded. The counter is bumped only afterwards, so the
            // key passed here matches the key used in the dictionary.
            obj.NewParentSet(this, "" + m_childrenIdCounter);
            m_childrenIdCounter += 1;
        }

        /// <summary>
        /// Adds a object to the child list with a specific id.
        /// </summary>
        /// <param name="obj">Object to add to dictionary</param>
        /// <param name="id">Key for the object on in the dictionary</param>
        public virtual void AddNodeObjectToChildren(MiveFen_Node obj, string id)
        {
            // This throws ArgumentException if the id is already a key, and the child is then left
            // unchanged.
            m_children.Add(id, obj);
            obj.CalculateLocalMatrix();
            obj.LocalMatrix = this.GlobalMatrix * obj.LocalMatrix;
            obj.NewParentSet(this, id);
        }

        /// <summary>
        /// Removes an object from the child list based on the objects nodeID
        /// </summary>
        /// <param name="obj">Object to remove from dictionary</param>
        public virtual void RemoveNodeObjectFromChildren(MiveFen_Node obj)
        {
            // This throws if obj's NodeID does not contain this node's NodeID, because
            // GetKeyFromID throws in that case.
            string key = GetKeyFromID(obj.NodeID);

            m_children.Remove(key);
        }

        /// <summary>
        /// Remove an object based on key.
        /// </summary>
        /// <param name="key"> Key for dictionary</param>
        public virtual void RemoveNodeObjectFromChildren(string key)
        {
            m_children.Remove(key);
        }

        /// <summary>
        /// Clear all children from the scene
        /// </summary>
        public virtual void RemoveAllChildren()
        {
            m_children.Clear();
        }

        /// <summary>
        /// Retrieves a child from the dictionary by index.
        /// </summary>
        /// <param name="index"> Index of the child</param>
        /// <returns> Returns an MiveFen_Node object</returns>
        public virtual MiveFen_Node GetNodeObjectFromChildrenAtIndex(int index)
        {
            // A negative index is not rejected here, so ElementAt throws. Order follows the
            // dictionary's enumeration, which is not guaranteed to be insertion order.
            if (NrOfChildren > index)
                return m_children.ElementAt(index).Value;
            else
                return null;
        }

        /// <summary>
        /// Retrieves a child from the dictionary by ID.
        /// </summary>
        /// <param name="nodeID"> Can either be full ID or key for Dictionary</param>
        /// <param name="idIsParsed"> True: if ID is only for the Dictionary </param>
        /// <returns></returns>
        public virtual MiveFen_Node GetNodeObjectFromChildren(string nodeID, bool idIsParsed)
        {
            if (!idIsParsed)
                nodeID = GetKeyFromID(nodeID);

            // A missing key returns null rather than throwing. A null key still throws inside
            // GetKeyFromID when idIsParsed is false.
            try
            {
                return m_children[nodeID];
            }
            catch (Exception e)
            {
                string m = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Changes the ID of the new child node object to represend heirarcy.
        /// </summary>
        /// <param name="newParent">The parent of the new child</param>
        /// <param name="key">The key of the new child in the Parents dictionary</param>
        public virtual void NewParentSet(MiveFen_Node newParent, string key)
        {
            m_parent = newParent;
            m_nodeID = m_parent.NodeID + "." + key;

            // Each child keeps its last id segment as its key, and its whole subtree is
            // re-prefixed with this node's new id. For example, moving "A.3" under "B" as "5"
            // renames child "A.3.1" to "B.5.1".
            foreach (KeyValuePair<string, MiveFen_Node> child in this.m_children)
            {
                string newkey = child.Value.NodeID;
                if (newkey.Contains('.'))
                    newkey = newkey.Remove(0, newkey.LastIndexOf('.') + 1);

                child.Value.NewParentSet(this, newkey);
            }
        }

        //******************************************************************
        //Overidables
        //******************************************************************

        /// <summary>
        /// Overidable Init function
        /// </summary>
        public virtual void Init()
        {
            this.Type = "MiveFen_Node";
        }

        /// <summary>
        /// Overidable Update function
        /// </summary>
        /// <param name="gameTime">Provides snapshot of timing values</param>
        public virtual void Update(GameTime gameTime)
        {
            // Order matters here. The local matrix is rebuilt, then pushed so that children
            // updated below see this node's global matrix on the graphics manager stack, and the
            // pop at the end restores the parent's matrix.
            CalculateLocalMatrix();

            m_globalMatrix = ManagerManager.GraphicsManager.PushMatrix(m_localMatrix);

            if (Parent != null)
                m_2DRotation = this.Rotation.Z + Parent.Rotation2D;

            int i = 0;
            // The index advances only when a child is kept. After a removal the next element
            // shifts into slot i. The removed child is unlinked before AfterRemove runs, so it is
            // not updated again this frame.
            while (i < m_children.Count)
            {
                KeyValuePair<string, MiveFen_Node> pair = m_children.ElementAt(i);

                if (pair.Value.Remove)
                {
                    m_children.Remove(pair.Key);
                    pair.Value.AfterRemove();
                }
                else
                {
                    pair.Value.Update(gameTime);
                    i++;
                }
            }

            ManagerManager.GraphicsManager.PopMatrix();
        }

        /// <summary>
        /// Overidable Draw function, that loops through the children and calls their Draw function.
        /// </summary>
        public virtual void Draw()
        {
            for (int i = 0; i < NrOfChildren; i++)
                this.GetNodeObjectFromChildrenAtIndex(i).Draw();
        }

        /// <summary>
        /// Calls Draw2D on all the child nodes
        /// </summary>
        public virtual void Draw2D()
        {
            for (int i = 0; i < NrOfChildren; i++)
            {
                MiveFen_Node n = GetNodeObjectFromChildrenAtIndex(i);
                n.Draw2D();
            }
        }

        /// <summary>
        /// Collects the drawable nodes of all the children
        /// </summary>
        public virtual void CollectDrawableNodes()
        {
            for (int i = 0; i < NrOfChildren; i++)
                GetNodeObjectFromChildrenAtIndex(i).CollectDrawableNodes();
        }

        /// <summary>
        /// Calculates the latest local matrix
        /// </summary>
        public virtual void CalculateLocalMatrix()
        {
            // XNA uses row vectors, so this applies scale first, then rotation, then translation.
            m_localMatrix = CalculateScale() * CalculateRotation() * CalculateTranslation();
        }
        
        public virtual Matrix CalculateTranslation()
        {
            return Matrix.CreateTranslation(m_position);
        }

        public virtual Matrix CalculateScale()
        {
            return Matrix.CreateScale(m_scale);
        }

        public virtual Matrix CalculateRotation()
        {
            // Rotation is stored in degrees as X = pitch, Y = yaw, Z = roll.
            return Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(m_rotation.Y), MathHelper.ToRadians(m_rotation.X), MathHelper.ToRadians(m_rotation.Z));
        }

        /// <summary>
        /// Takes a full ID and returns the key for the Dictionary
        /// </summary>
        /// <param name="id"> Full id of a child</param>
        /// <returns></returns>
        public string GetKeyFromID(string id)
        {
            // This is a substring test, not a prefix test. The key is everything after this NodeID
            // and the following dot, so "ROOT_2D.4.1" gives "4.1" at ROOT_2D.
            if (id.Contains(this.m_nodeID))
                return id.Remove(0, this.NodeID.Length + 1);
            else
            {
                throw (new Exception("Tried to Extract key from an object that is not parent"));
            }
        }

        /// <summary>
        /// Recursive function to find a certain object within the scene
        /// </summary>
        /// <param name="nodeID"> The search key</param>
        /// <returns></returns>
        public virtual MiveFen_Node Traverse(string nodeID)
        {
            if (nodeID == NodeID)
                return this;

            // The first segment after this node's id picks the child, and the child is called
            // again with the full id. For example, "ROOT_3D.2.7" at ROOT_3D goes to child "2",
            // which returns its child "7". An unknown key throws KeyNotFoundException.
            string key = nodeID.Remove(0, NodeID.Length + 1);

            if (key.Contains('.'))
            {
                key = key.Remove(key.IndexOf('.'), key.Length - key.IndexOf('.'));
                return m_children[key].Traverse(nodeID);
            }
            else
            {
                return m_children[key];
            }
        }

        /// <summary>
        /// Propagates the removal notification through the whole subtree so that overrides in
        /// descendants run.
        /// </summary>
        public virtual void AfterRemove()
        {
            for (int index = 0; index < NrOfChildren; index++)
                GetNodeObjectFromChildrenAtIndex(index).AfterRemove();
        }

        public Vector3 GlobalToLocal2D(Vector3 globalPos)
        {
            // This undoes the translation, the accumulated 2D rotation, and then the scale in X
            // and Y, the reverse of the order the matrix applies them. A zero scale component
            // produces infinities or NaN.
            Vector3 pos = globalPos - GlobalMatrix.Translation;

            Vector3 translation;
            Quaternion rotation;
            Vector3 scal;
            GlobalMatrix.Decompose(out scal, out rotation, out translation);

            Matrix rot = Matrix.CreateRotationZ(MathHelper.ToRadians(-Rotation2D));
            pos = Vector3.Transform(pos, rot);

            pos.X = pos.X / scal.X;
            pos.Y = pos.Y / scal.Y;
            return pos;
        }

        public virtual bool Contains(Vector3 point)
        {
            // The base version is a point test using exact float equality with the node's global
            // translation.
            if (point == GlobalMatrix.Translation)
                return true;

            return false;
        }

        public virtual bool CheckHit(MiveFen_Node node)
        {
            if (node.Contains(GlobalMatrix.Translation))
                return true;

            return false;
        }
    }
}
