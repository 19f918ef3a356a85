/*
 * Holds the sprite batch and the shared per-frame graphics state: a list of post-process shaders,
 * a matrix stack, and a depth-sorted list of 2D objects. Update drops shaders flagged Remove and
 * updates the rest, and PostProcess then runs each remaining shader in list order. 2D objects are
 * queued with AddToAndSortDrawList and drawn by DrawSortedDrawList, which empties the list
 * afterwards. Objects must therefore be queued again every frame they should appear.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.Graphics;
using MiveFen.GameObjects;


namespace MiveFen.Managers
{
    public class MiveFen_GraphicsManager
    {
        /// <summary>
        /// The constructor pushes identity as the bottom entry, so Peek in PushMatrix has a value
        /// as long as pops never outnumber pushes.
        /// </summary>
        Stack<Matrix> m_matrixStack = new Stack<Matrix>();
        Matrix m_topMatrix = Matrix.Identity;

        private SpriteBatch m_spriteBatch;
        public SpriteBatch SpriteBatch
        {
            get { return m_spriteBatch; }
            set { m_spriteBatch = value; }
        }

        private List<MiveFen_PostProcessShader> m_postProcess = new List<MiveFen_PostProcessShader>();
        public List<MiveFen_PostProcessShader> PostProcessShaders
        {
            get { return m_postProcess; }
            set { m_postProcess = value; }
        }

        LinkedList<MiveFen_2D_Object> m_drawList = new LinkedList<MiveFen_2D_Object>();

        public MiveFen_GraphicsManager()
        {
            m_matrixStack.Push(Matrix.Identity);
        }

        public virtual void Update(GameTime gameTime)
        {
            // i only advances when nothing was removed. After RemoveAt, the next shader slides
            // into slot i and is still checked. For example, with [A flagged, B], A is removed and
            // B, now at index 0, is updated in the same pass.
            for(int i = 0; i < m_postProcess.Count; )
            {
                if(m_postProcess[i].Remove)
                {
                    m_postProcess.RemoveAt(i);
                }
                else
                {
                    m_postProcess[i].Update(gameTime);
                    i++;
                }
            }
        }

        public virtual Rectangle CalculateTitleSafeRectangle()
        {
            return ManagerManager.GameManager.GraphicsDevice.Viewport.TitleSafeArea;
        }

        public Matrix PushMatrix(Matrix toPush)
        {
            // Stores the new matrix combined with the running total, so each stack entry is a full
            // accumulated transform. toPush is applied first, then the parent's, following XNA's
            // row-vector order.
            Matrix added = toPush * m_matrixStack.Peek();
            m_matrixStack.Push(added);
            return added;
        }

        private void CalculateTopMatrix()
        {
            m_topMatrix = Matrix.Identity;
            foreach (Matrix m in m_matrixStack)
            {
                m_topMatrix *= m;
            }
        }

        public void PopMatrix()
        {
            // Popping the bottom identity empties the stack, and the next PushMatrix then throws
            // InvalidOperationException from Peek. Pops must match pushes.
            m_matrixStack.Pop();
        }

        public float AngleBetween(Vector2 vector1, Vector2 vector2)
        {
            // Returns the direction of vector1 minus vector2, in radians from the +X axis in the
            // range -π to π. For example, (1,1) against (0,0) gives π/4.
            return (float)Math.Atan2((vector1.Y- vector2.Y),(vector1.X-vector2.X));
        }

        public virtual void PostProcess()
        {
            for (int i = 0; i < m_postProcess.Count; i++)
            {
                m_postProcess[i].PerformPostProcess();
            }
        }

        /// <summary>
        /// Keeps the list in descending Depth2D order. A new object goes before the first entry
        /// with a strictly smaller depth, so equal depths keep their insertion order. For example,
        /// depths [5,3] plus 4 give [5,4,3], and adding another 3 places it after the existing 3.
        /// </summary>
        public virtual void AddToAndSortDrawList(MiveFen_2D_Object obj)
        {
            if (m_drawList.Count == 0)
            {
                m_drawList.AddFirst(obj);
                return;
            }
            bool added = false;
            for (LinkedListNode<MiveFen_2D_Object> n = m_drawList.First; n != null; n = n.Next)
            {
                if (obj.Depth2D > n.Value.Depth2D)
                {
                    m_drawList.AddBefore(n, obj);
                    added = true;
                    break;
                }
            }
            if (!added)
            {
                m_drawList.AddLast(obj);
            }
        }

        /// <summary>
        /// Walks from the highest Depth2D to the lowest, so lower-depth sprites draw later and land
        /// on top. The list is then cleared.
        /// </summary>
        public virtual void DrawSortedDrawList()
        {
            for (LinkedListNode<MiveFen_2D_Object> n = m_drawList.First; n != null; n = n.Next)
            {
                n.Value.DrawSprite();
            }
            ClearDrawList();
        }

        public virtual void ClearDrawList()
        {
            m_drawList.Clear();
        }
    }
}
