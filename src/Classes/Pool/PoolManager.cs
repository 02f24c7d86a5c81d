/*
 * Keeps one Pooler per pool name, each holding an original and a stack of free copies made by the
 * populate callback. Fetch pops a free copy or makes a new one, then calls OnPoolFetch. Release
 * calls OnPoolRelease and pushes the copy back. Every copy made is also listed in created, so
 * Clear can destroy the ones still alive and drop all pools. Create must run for a name before
 * Fetch can serve it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes.Pool
{
    public class PoolManager<T> where T : class, IPoolable
    {
        public class Pooler
        {
            private readonly PoolManager<T> manager;
            internal readonly T original;
            internal readonly Stack<T> free = new Stack<T>();

            public Pooler(PoolManager<T> manager, T original)
            {
                this.manager = manager;
                this.original = original;
            }

            public Pooler Warmup(int count)
            {
                for (int i = 0; i < count; i++)
                {
                    T item = manager.Populate(this);
                    // Warmed copies get OnPoolRelease as if they had been returned, so they start
                    // in the released state.
                    item.OnPoolRelease();
                    free.Push(item);
                }
                return this;
            }
        }

        private readonly Func<T, T> populate;
        private readonly Action<T> destroy;
        private readonly Dictionary<string, Pooler> pools = new Dictionary<string, Pooler>();
        private readonly List<T> created = new List<T>();

        public PoolManager(Func<T, T> populate, Action<T> destroy)
        {
            this.populate = populate;
            this.destroy = destroy;
        }

        public Pooler Create(T original)
        {
            string name = original.GetPoolName();
            Pooler pooler;
            // A second original with an existing pool name is ignored, and the first pooler is
            // returned.
            if (!pools.TryGetValue(name, out pooler))
            {
                pooler = new Pooler(this, original);
                pools.Add(name, pooler);
            }
            return pooler;
        }

        public bool Contains(string name)
        {
            return pools.ContainsKey(name);
        }

        public T Fetch(string name)
        {
            Pooler pooler;
            if (!pools.TryGetValue(name, out pooler))
            {
                Debug.LogWarning("PoolManager: no pool named " + name);
                return null;
            }

            // An empty stack grows the pool. The new copy is listed in created but goes into free
            // only through Release.
            T item = pooler.free.Count > 0 ? pooler.free.Pop() : Populate(pooler);
            item.OnPoolFetch();
            return item;
        }

        public void Release(T item)
        {
            Pooler pooler;
            // Items whose pool is unknown, including ones released after Clear, are ignored
            // without OnPoolRelease.
            if (item == null || !pools.TryGetValue(item.GetPoolName(), out pooler))
                return;

            item.OnPoolRelease();
            // The Contains check keeps a double release from pushing one item twice, which would
            // let two fetches return it.
            if (!pooler.free.Contains(item))
                pooler.free.Push(item);
        }

        public void Clear()
        {
            foreach (T item in created)
            {
                if (IsAlive(item))
                    destroy(item);
            }
            created.Clear();
            pools.Clear();
        }

        private T Populate(Pooler pooler)
        {
            T item = populate(pooler.original);
            created.Add(item);
            return item;
        }

        // Unity objects compare equal to null once destroyed.
        private static bool IsAlive(T item)
        {
            // Destroyed copies are skipped, so destroy runs only on live objects.
            if (item is UnityEngine.Object)
                return (item as UnityEngine.Object) != null;
            return item != null;
        }
    }
}
