/*
 * Keeps a separate object pool for each key. A key's pool is created lazily on its first use by
 * Get, Reserve or Put, and its creator passes that key to the shared creator function.
 */
using System;
using System.Collections.Generic;

namespace Swift
{
    public class ClassifiedCache<KT, VT>
    {
        private Func<KT, VT> dc;
        private Dictionary<KT, Cache<VT>> cache = new Dictionary<KT, Cache<VT>>();

        public ClassifiedCache(Func<KT, VT> defaultCreator)
        {
            dc = defaultCreator;
        }

        Cache<VT> MakeSureCache(KT type)
        {
            if (!cache.ContainsKey(type))
            {
                // The lambda captures this key, so when the pool for key k is empty, it builds new
                // objects with dc(k).
                cache[type] = new Cache<VT>(() => { return dc(type); });
            }
            return cache[type];
        }

        void Clear()
        {
            cache.Clear();
        }

        public VT Get(KT type)
        {
            return MakeSureCache(type).Get();
        }

        public void Reserve(KT type, int num)
        {
            MakeSureCache(type).Reserve(num);
        }

        public void Put(KT t, VT obj)
        {
            MakeSureCache(t).Put(obj);
        }
    }
}
