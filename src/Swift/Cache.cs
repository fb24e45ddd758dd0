/*
 * Keeps a pool of reusable objects. Put stores one, and Get hands back the oldest stored one, or
 * builds a fresh one with the creator function when the pool is empty.
 */
using System;
using System.Collections.Generic;

namespace Swift
{
    public class Cache<T>
    {
        private Func<T> dc;
        private List<T> objs = new List<T>();

        public Cache(Func<T> defaultCreator)
        {
            this.dc = defaultCreator;
        }

        void Clear()
        {
            objs.Clear();
        }

        public T Get()
        {
            if (objs.Count > 0)
            {
                // Taking from index 0 returns objects in the order they were put.
                var obj = objs[0];
                objs.RemoveAt(0);
                return obj;
            }

            return dc();
        }

        public void Reserve(int num)
        {
            FC.For(num,
                _ =>
                {
                    objs.Add(dc());
                },
                (Func<bool>)null);
        }

        public void Put(T obj)
        {
            objs.Add(obj);
        }
    }
}
