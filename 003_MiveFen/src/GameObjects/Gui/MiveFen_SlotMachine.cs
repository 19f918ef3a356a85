/*
 * Keeps child nodes in a fixed array of numbered slots and places each one at the start position
 * plus the interval times its slot number. Nodes get in only through Insert, InsertAtIndex and
 * Replace, which fill a slot and then call base.AddNodeObjectToChildren, because this class's own
 * AddNodeObjectToChildren overrides do nothing and its child lookups return null. Inserting sets
 * Altered, and Update then runs Align before the base update. Align does not clear Altered, so
 * alignment repeats on every Update until something outside sets Altered to false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using MiveFen.Managers;


namespace MiveFen.GameObjects.Gui
{
    public class MiveFen_SlotMachine:MiveFen_Node
    {
        /// <summary>
        /// The value -1 means "no limit" in the checks of Insert and InsertAtIndex. The constructor
        /// always overwrites it, and the slot array is sized from it.
        /// </summary>
        private int m_maxSlots=-1;
        /// <summary>
        /// Slot i holds the node placed at position i, or null when it is empty. This array, not
        /// the children list, drives placement, drawing and lookup.
        /// </summary>
        private MiveFen_Node[] m_slots;
        //the distance between slots
        private Vector2 m_intervall=Vector2.Zero;
        private Vector2 m_startPos=Vector2.Zero;
        /// <summary>
        /// Starts true so that the first Update aligns whatever was inserted before it.
        /// </summary>
        private bool m_altered=true;
        public bool Altered
        {
            get { return m_altered; }
            set { m_altered = value; }
        }
        public int MaxSlots
        {
            get { return m_maxSlots; }
        }
        public MiveFen_SlotMachine(int maxSlots, Vector2 startPos, Vector2 intervall)
        {
            m_maxSlots = maxSlots;
            m_startPos = startPos;
            m_intervall = intervall;
            m_slots = new MiveFen_Node[m_maxSlots];
        }

        public override void AfterRemove()
        {
            base.AfterRemove();
        
        }

        public virtual bool Insert(MiveFen_Node obj)
        {
            // Capacity is counted with NrOfChildren, which relies on every child having come in
            // through this class's insert methods. Example: with 3 slots and 2 children the insert
            // is allowed, and the node goes into the lowest-numbered null slot.
            if (m_maxSlots == -1 || NrOfChildren < m_maxSlots)
            {
                //Find the first null slot and fill that
                for (int i = 0; i < m_maxSlots; i++)
                {
                    if (m_slots[i] == null)
                    {
                        m_slots[i] = obj;
                        break;
                    }
                }
                m_altered = true;
                base.AddNodeObjectToChildren(obj);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj">the node to insert</param>
        /// <param name="index">the slot to insert in</param>
        /// <returns>if the insertion goes through</returns>
        public virtual bool InsertAtIndex(MiveFen_Node obj, int index)
        {
            if(m_maxSlots == -1 || NrOfChildren < m_maxSlots)
            {
                if (index < m_maxSlots || m_maxSlots == -1)
                {
                    // An occupied slot makes this return false without changing anything. Replace
                    // is the call that overwrites a slot.
                    if (m_slots[index] == null)
                    {
                        m_altered = true;
                        m_slots[index] = obj;
                        base.AddNodeObjectToChildren(obj);
                        return true;
                    }
                }
            }
            return false;
        }
        public virtual void RemoveObject(MiveFen_Node node)
        {
            // Clears only the first slot that holds this node. If the node is in no slot, nothing
            // happens and nothing is logged.
            for(int i=0; i < m_maxSlots; i++)
            {
                if(m_slots[i]==node)
                {
                    base.RemoveNodeObjectFromChildren(m_slots[i]);
                    m_slots[i] = null;
                    return;
                }
            }
        }
        public virtual void RemoveObjectAtSlot(int index)
        {
            if(index < m_maxSlots)
            {
                if (m_slots[index] != null)
                {
                    RemoveNodeObjectFromChildren(m_slots[index]);
                    m_slots[index] = null;
                }
                else
                {
                    ManagerManager.LogManager.Log("Tried to remove an object in slotmachine-slot that was already empty");
                }
            }
            else
            {
                ManagerManager.LogManager.Log("Tried to remove object in slot " + index + " but slotmachine only allows " + m_maxSlots + " slots");
            }
        }
        public virtual void Replace(MiveFen_Node obj, int index)
        {
            if(m_maxSlots > index)
            {
                if(m_slots[index] == null)
                {
                    InsertAtIndex(obj, index);
                }
                else
                {
                    // The old node is only flagged through Remove for the scene manager to take
                    // away. The slot then points to the new node, which is added to the children.
                    m_altered = true;
                    //indicate to the sceneManager that the object should be removed
                    m_slots[index].Remove = true;
                    m_slots[index] = obj;
                    base.AddNodeObjectToChildren(obj);
                }
            }
            else
            {
                String error = "Slotmachine: Attempted to Replace at index higher than maxlimit";
                ManagerManager.LogManager.Log(error);
                // Logs the error and then throws, so callers must keep index below MaxSlots.
                throw new Exception(error);
            }
        }
        public virtual MiveFen_Node GetObjectAtindex(int index)
        {
            // Returns null both for an empty slot and for any index at or above MaxSlots.
            if(index < m_maxSlots)
            {
                return m_slots[index];
            }
            return null;
        }

        public override void Update(GameTime gameTime)
        {
            if (m_altered)
            {
                // Positions are recomputed only while Altered is true; RemoveObject and
                // RemoveObjectAtSlot do not set it.
                Align();
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Aligns the inserted elements
        /// </summary>
        public virtual void Align()
        {
            for (int i = 0; i < m_maxSlots; i++)
            {
                MiveFen_Node node = m_slots[i];

                if (node != null)
                {
                    // X and Y come from the slot number, and the node keeps its own Z. Example:
                    // start (10,20) and interval (0,40) put slot 2 at (10,100).
                    node.Position = new Vector3(m_startPos + (m_intervall * i), node.Position.Z);
                }

            }
        }
        #region You are not allowed to insert elements in the slotmachine like this
        public override void AddNodeObjectToChildren(MiveFen_Node obj) {}
        public override void AddNodeObjectToChildren(MiveFen_Node obj, string id) {}
        #endregion
        #region These methods only return null because they cannot do their original task with the slotmachine-node type, use other methods to get child objects
        public override MiveFen_Node GetNodeObjectFromChildren(String nodeID, bool idIsParsed)
        {
            return null;
        }
        /// <summary>
        /// Any code that walks children by index gets null from a slot machine; GetObjectAtindex is
        /// the lookup that works here.
        /// </summary>
        public override MiveFen_Node GetNodeObjectFromChildrenAtIndex(int index)
        {
            return null;
        }

        #endregion

        public override void Draw2D()
        {
            // Draws filled slots in slot order and skips empty ones, without calling base.Draw2D.
            for (int i = 0; i < m_maxSlots; i++)
            {
                MiveFen_Node node = GetObjectAtindex(i);

                if (node != null)
                {
                    node.Draw2D();
                }

            }
        }
    }
}
