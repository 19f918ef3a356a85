// A plain stand-in for Farseer Physics 2.x (no registry serves it), written from the calls that
// the parts make: see README.md (stubs). A pool of reusable objects.
using System.Collections.Generic;

namespace FarseerGames.FarseerPhysics.Collisions
{
    public class Pool<T> where T : new()
    {
        readonly Stack<T> items = new Stack<T>();

        /// <summary>A pooled object, or a new one when the pool is empty.</summary>
        public T Fetch()
        {
            return items.Count > 0 ? items.Pop() : new T();
        }

        public void Insert(T item)
        {
            items.Push(item);
        }
    }
}
