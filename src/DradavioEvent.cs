/*
 * Keeps parameterless callbacks and calls them on Invoke. Remove rebuilds the bag without one copy
 * of the callback. Invoke walks the bag it started with, but it skips any callback that an earlier
 * listener removed during the same pass.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Dradavio
{
    public class DradavioEvent
    {
        private ConcurrentBag<Action> m_listeners = new ConcurrentBag<Action>();

        public void Add(Action cb)
        {
            m_listeners.Add(cb);
        }
        
        public void Remove(Action cb)
        {
            var listeners = m_listeners.ToList();
            listeners.Remove(cb);
            m_listeners = new ConcurrentBag<Action>(listeners);
        }

        public void Invoke()
        {
            foreach (Action cb in m_listeners)
            {
                if (m_listeners.Contains(cb))
                {
                    cb?.Invoke();
                }
            }
        }
    }
}
