namespace Swift
{
    /// <summary>
    /// A manager hosted by Core. Core calls OnAdded when it is added, then Init once from
    /// Core.Initialize, in the order the managers were added.
    /// </summary>
    public abstract class Component
    {
        /// <summary>
        /// The name it was added to Core under.
        /// </summary>
        public string name { get; internal set; }

        internal Core core;

        public virtual void Init()
        {
        }

        public virtual void OnAdded()
        {
        }

        public virtual void OnRemoved()
        {
        }

        public virtual void Close()
        {
        }

        /// <summary>
        /// A sibling manager of the same Core, or null when there is none of that type.
        /// </summary>
        protected T GetCom<T>() where T : Component
        {
            return core == null ? null : core.Get<T>();
        }
    }
}
