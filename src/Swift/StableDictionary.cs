using System.Collections.Generic;

namespace Swift
{
    /// <summary>
    /// Dictionary that keeps its keys in the order they were first added. Setting an existing key
    /// keeps its place; KeyArray and ValueArray are copies, so the dictionary may change while
    /// they are walked.
    /// </summary>
    public class StableDictionary<K, V>
    {
        private List<K> keys = new List<K>();
        private Dictionary<K, V> dic = new Dictionary<K, V>();

        public V this[K key]
        {
            get { return dic[key]; }
            set
            {
                if (!dic.ContainsKey(key))
                    keys.Add(key);
                dic[key] = value;
            }
        }

        public bool ContainsKey(K key)
        {
            return dic.ContainsKey(key);
        }

        public bool Remove(K key)
        {
            if (!dic.Remove(key))
                return false;

            keys.Remove(key);
            return true;
        }

        public K[] KeyArray
        {
            get { return keys.ToArray(); }
        }

        public V[] ValueArray
        {
            get
            {
                var values = new V[keys.Count];
                for (int i = 0; i < keys.Count; i++)
                    values[i] = dic[keys[i]];
                return values;
            }
        }
    }
}
