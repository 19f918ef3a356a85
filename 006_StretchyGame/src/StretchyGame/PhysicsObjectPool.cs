using System.Collections.Generic;
using System.Linq;

using FarseerGames.FarseerPhysics;

namespace StretchyGame
{
    /// <summary>
    /// Reuses physics objects. A pushed object stays in the simulator until ProcessPending removes
    /// it.
    /// </summary>
    class PhysicsObjectPool<T> where T : PhysicsObject
    {
        public delegate T CreateObjectDelegate();

        // objects cannot escape these functions!

        // pending pushed objects are removed from the
        // simulator via the ProcessPending method.
        // this allows changes to physics to be deferred
        // until we can account for it!

        // pending are returned to the pool upon clean-up.

        private Stack<T> pool = new Stack<T>();
        private Stack<T> pending = new Stack<T>();

        private CreateObjectDelegate create;
        private int maxCount = int.MaxValue;

        public PhysicsObjectPool(CreateObjectDelegate create)
        {
            this.create = create;
        }

        /// <summary>
        /// The pool starts with initializationCount objects and keeps at most maxCount; objects
        /// processed past that are dropped.
        /// </summary>
        public PhysicsObjectPool(CreateObjectDelegate create, int initializationCount = 0, int maxCount = int.MaxValue)
            : this(create)
        {
            this.maxCount = maxCount;
            for (int i = 0; i < initializationCount; ++i)
            {
                pool.Push(create());
            }
        }

        public void Push(T physObj)
        {
            if (physObj != null)
            {
                pending.Push(physObj);
            }
        }

        /// <summary>
        /// A pending object is still in the simulator, so it is handed back as it is, without being
        /// added again.
        /// </summary>
        public T Pop(PhysicsSimulator physics)
        {
            if (pending.Count > 0)
            {
                return pending.Pop();
            }

            // The pool grows on demand when it is empty. Pooled objects are out of the simulator
            // until they are added here.
            var returnValue = pool.Count > 0 ? pool.Pop() : create();

            returnValue.AddToPhysicsSimulator(physics);

            return returnValue;
        }

        /// <summary>
        /// Call this when it is safe to change the simulator. Each pending object is removed
        /// exactly once and then becomes reusable.
        /// </summary>
        public void ProcessPending(PhysicsSimulator physics)
        {
            while (pending.Count > 0)
            {
                var obj = pending.Pop();
                obj.RemoveFromPhysicsSimulator(physics);
                if (pool.Count < maxCount)
                    pool.Push(obj);
            }
        }
    }

    /// <summary>
    /// "Dummy" physics object pool exactly emulates PhysicsObjectPool,
    /// but doesn't actually pool! This allows us to check for memory
    /// leaks, forgotten physics, and similar.
    /// </summary>
    class DummyPhysicsObjectPool<T> where T : PhysicsObject, new()
    {
        private List<T> pending = new List<T>();

        public DummyPhysicsObjectPool()
        { }

        public DummyPhysicsObjectPool(int startingPoolSize)
        { }

        public void Push(T physObj)
        {
            if (physObj != null)
            {
                pending.Add(physObj);
            }
        }

        /// <summary>
        /// This always builds a new object. Pending objects are never handed back out.
        /// </summary>
        public T Pop(PhysicsSimulator physics)
        {
            T returnValue = new T();
            
            returnValue.AddToPhysicsSimulator(physics);

            return returnValue;
        }

        /// <summary>
        /// This only removes objects from the simulator. They are then dropped rather than pooled.
        /// </summary>
        public void ProcessPending(PhysicsSimulator physics)
        {
            for (int i = 0; i < pending.Count; ++i)
            {
                var obj = pending[i];
                obj.RemoveFromPhysicsSimulator(physics);
            }

            pending.Clear();
        }
    }
}
