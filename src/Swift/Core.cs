using System;
using System.Collections.Generic;
using System.Reflection;

namespace Swift
{
    /// <summary>
    /// Hosts named managers: Add registers them in order, Initialize runs each one's Init in that
    /// order, and RunOneFrame passes the elapsed milliseconds to those that are IFrameDrived.
    /// </summary>
    public class Core
    {
        private List<Component> coms = new List<Component>();
        private Dictionary<string, Component> comsByName = new Dictionary<string, Component>();
        private bool initialized;

        /// <summary>
        /// Names must be unique, and a class marked [Unique] may be added once only. A manager
        /// added after Initialize is initialised at once.
        /// </summary>
        public void Add(string name, Component c)
        {
            if (c == null)
                throw new ArgumentNullException(nameof(c));
            if (comsByName.ContainsKey(name))
                throw new Exception("component name conflict: " + name);
            if (c.GetType().GetCustomAttribute<UniqueAttribute>(true) != null)
            {
                foreach (var com in coms)
                {
                    if (com.GetType() == c.GetType())
                        throw new Exception("unique component added twice: " + c.GetType().Name);
                }
            }

            c.name = name;
            c.core = this;
            coms.Add(c);
            comsByName[name] = c;
            c.OnAdded();
            if (initialized)
                c.Init();
        }

        public void Initialize()
        {
            initialized = true;
            // A copy, so an Init that adds a manager does not break the loop.
            foreach (var c in coms.ToArray())
            {
                c.Init();
            }
        }

        /// <summary>
        /// te is in milliseconds.
        /// </summary>
        public void RunOneFrame(int te)
        {
            foreach (var c in coms.ToArray())
            {
                if (c is IFrameDrived fd)
                    fd.OnTimeElapsed(te);
            }
        }

        /// <summary>
        /// The first manager added that is a T, or null.
        /// </summary>
        public T Get<T>() where T : Component
        {
            foreach (var c in coms)
            {
                if (c is T t)
                    return t;
            }

            return null;
        }
    }
}
