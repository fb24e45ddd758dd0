using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Swift
{
    /// <summary>
    /// Collection and random helpers, called both as FC.X(...) and as extension methods. Random
    /// draws take an SRandom so a run can be replayed; a null SRandom means SRandom.I.
    /// </summary>
    public static class FC
    {
        private static long uidCounter;

        #region Loops

        /// <summary>
        /// Calls f(0) .. f(n - 1); when goOn is given, stops before any pass for which it answers
        /// false.
        /// </summary>
        public static void For(int n, Action<int> f, Func<bool> goOn = null)
        {
            for (int i = 0; i < n; i++)
            {
                if (goOn != null && !goOn())
                    break;
                f(i);
            }
        }

        /// <summary>
        /// Calls f(index, item) for each item, over a copy so f may change the collection; when
        /// goOn is given, stops before any item for which it answers false.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> src, Action<int, T> f, Func<bool> goOn = null)
        {
            var arr = src.ToArray();
            for (int i = 0; i < arr.Length; i++)
            {
                if (goOn != null && !goOn())
                    break;
                f(i, arr[i]);
            }
        }

        /// <summary>
        /// Calls f for each item, over a copy so f may change the collection.
        /// </summary>
        public static void Travel<T>(this IEnumerable<T> src, Action<T> f)
        {
            foreach (var item in src.ToArray())
                f(item);
        }

        #endregion

        #region Collections

        public static TOut[] Map<T, TOut>(this T[] src, Func<T, TOut> f)
        {
            if (src == null)
                return null;

            var r = new TOut[src.Length];
            for (int i = 0; i < src.Length; i++)
                r[i] = f(src[i]);
            return r;
        }

        public static List<TOut> Map<T, TOut>(this List<T> src, Func<T, TOut> f)
        {
            if (src == null)
                return null;

            var r = new List<TOut>(src.Count);
            foreach (var item in src)
                r.Add(f(item));
            return r;
        }

        /// <summary>
        /// A null array contains nothing.
        /// </summary>
        public static bool Contains<T>(this T[] src, T v)
        {
            return src != null && Array.IndexOf(src, v) >= 0;
        }

        public static bool Contains<T>(this IEnumerable<T> src, Func<T, bool> match)
        {
            if (src == null)
                return false;

            foreach (var item in src)
            {
                if (match(item))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True when every one of items is in src.
        /// </summary>
        public static bool Contains<T>(IEnumerable<T> src, IEnumerable<T> items)
        {
            if (items == null)
                return true;
            if (src == null)
                return !items.Any();

            var set = new HashSet<T>(src);
            return items.All(set.Contains);
        }

        /// <summary>
        /// Index of the first v at or after start, or -1.
        /// </summary>
        public static int IndexOf<T>(this T[] src, T v, int start = 0)
        {
            return src == null ? -1 : Array.IndexOf(src, v, start);
        }

        /// <summary>
        /// Index of the first item that matches, or -1.
        /// </summary>
        public static int IndexOf<T>(this T[] src, Func<T, bool> match)
        {
            if (src == null)
                return -1;

            for (int i = 0; i < src.Length; i++)
            {
                if (match(src[i]))
                    return i;
            }

            return -1;
        }

        public static void AddWithoutDuplicated<T>(this List<T> list, T v)
        {
            if (!list.Contains(v))
                list.Add(v);
        }

        /// <summary>
        /// Removes the first item that matches; false when none does.
        /// </summary>
        public static bool Remove<T>(this List<T> list, Func<T, bool> match)
        {
            var i = list.FindIndex(x => match(x));
            if (i < 0)
                return false;

            list.RemoveAt(i);
            return true;
        }

        /// <summary>
        /// Sorts the list in place by key, keeping the order of equal keys, and returns it.
        /// </summary>
        public static List<T> SwiftSort<T>(this List<T> list, Func<T, int> key)
        {
            var sorted = list.OrderBy(key).ToArray();
            list.Clear();
            list.AddRange(sorted);
            return list;
        }

        public static Dictionary<K, V> Copy<K, V>(Dictionary<K, V> src)
        {
            return src == null ? null : new Dictionary<K, V>(src);
        }

        public static K[] DicKeyToArr<K, V>(Dictionary<K, V> src)
        {
            return src.Keys.ToArray();
        }

        /// <summary>
        /// Adds other's values into dic, key by key, and returns dic.
        /// </summary>
        public static Dictionary<K, float> AddDic<K>(this Dictionary<K, float> dic, Dictionary<K, float> other)
        {
            if (other == null)
                return dic;

            foreach (var kv in other)
            {
                dic.TryGetValue(kv.Key, out var v);
                dic[kv.Key] = v + kv.Value;
            }

            return dic;
        }

        /// <summary>
        /// "1&amp;2&amp;3" gives [1, 2, 3]; empty parts are skipped, so null or "" gives [].
        /// </summary>
        public static int[] SplitToIntArray(this string s, params char[] separators)
        {
            if (string.IsNullOrEmpty(s))
                return new int[0];

            var parts = s.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            var r = new List<int>(parts.Length);
            foreach (var part in parts)
            {
                var t = part.Trim();
                if (t.Length > 0)
                    r.Add(int.Parse(t, CultureInfo.InvariantCulture));
            }

            return r.ToArray();
        }

        public static List<int> SplitToIntList(this string s, params char[] separators)
        {
            return new List<int>(SplitToIntArray(s, separators));
        }

        #endregion

        #region Random

        /// <summary>
        /// A new id, unique across runs.
        /// </summary>
        public static string CreateUID()
        {
            var n = System.Threading.Interlocked.Increment(ref uidCounter);
            return Guid.NewGuid().ToString("N") + "_" + n;
        }

        /// <summary>
        /// True with chance p (0..1), in steps of 1/10000.
        /// </summary>
        public static bool GetRandomResult0_1(float p, SRandom srand)
        {
            return Rand(srand).Next10000() < p * 10000f;
        }

        /// <summary>
        /// One item, or default when there are none.
        /// </summary>
        public static T GetRandomOne<T>(this IList<T> src, SRandom srand = null)
        {
            if (src == null || src.Count == 0)
                return default;

            return src[Rand(srand).Next(0, src.Count)];
        }

        /// <summary>
        /// Up to n different items, in the order drawn.
        /// </summary>
        public static List<T> GetRandom<T>(this IEnumerable<T> src, int n, SRandom srand)
        {
            var pool = src.ToList();
            var r = new List<T>();
            var rand = Rand(srand);
            while (r.Count < n && pool.Count > 0)
            {
                var i = rand.Next(0, pool.Count);
                r.Add(pool[i]);
                pool.RemoveAt(i);
            }

            return r;
        }

        /// <summary>
        /// One item that passes filter, or default when none does.
        /// </summary>
        public static T GetRamdomElemWithFilter<T>(this IEnumerable<T> src, Func<T, bool> filter, SRandom srand)
        {
            return src.Where(filter).ToList().GetRandomOne(srand);
        }

        /// <summary>
        /// Up to n different items that pass filter, in the order drawn.
        /// </summary>
        public static List<T> GetRamdomElemWithFilter<T>(IEnumerable<T> src, int n, Func<T, bool> filter, SRandom srand)
        {
            return src.Where(filter).GetRandom(n, srand);
        }

        /// <summary>
        /// Shuffles the array in place and returns it.
        /// </summary>
        public static T[] SwiftRandomSort<T>(this T[] arr, SRandom srand)
        {
            var rand = Rand(srand);
            for (int i = arr.Length - 1; i > 0; i--)
            {
                var j = rand.Next(0, i + 1);
                var t = arr[i];
                arr[i] = arr[j];
                arr[j] = t;
            }

            return arr;
        }

        /// <summary>
        /// One entry with chance weight / total weight; entries weighing 0 or less are never
        /// drawn, and default (key 0) comes back when nothing weighs more than 0.
        /// </summary>
        public static KeyValuePair<K, V> GetRandomOneWithWeight<K, V>(this Dictionary<K, V> src, Func<KeyValuePair<K, V>, int> weight, SRandom srand)
        {
            var entries = src.ToList();
            var weights = entries.Select(weight).ToList();
            var i = DrawIndex(weights, Rand(srand));
            return i < 0 ? default : entries[i];
        }

        /// <summary>
        /// A key drawn with its value as weight.
        /// </summary>
        public static K GetRandomOneWithWeight<K>(this Dictionary<K, int> src, SRandom srand)
        {
            return src.GetRandomOneWithWeight(kv => kv.Value, srand).Key;
        }

        /// <summary>
        /// Up to n different entries, each drawn by weight from those left; entries weighing 0 or
        /// less are never drawn.
        /// </summary>
        public static KeyValuePair<K, V>[] GetRandomWithWeight<K, V>(this Dictionary<K, V> src, int n, Func<KeyValuePair<K, V>, int> weight, SRandom srand)
        {
            var entries = src.ToList();
            var weights = entries.Select(weight).ToList();
            var rand = Rand(srand);
            var r = new List<KeyValuePair<K, V>>();
            while (r.Count < n)
            {
                var i = DrawIndex(weights, rand);
                if (i < 0)
                    break;

                r.Add(entries[i]);
                entries.RemoveAt(i);
                weights.RemoveAt(i);
            }

            return r.ToArray();
        }

        #endregion

        /// <summary>
        /// Fails with the message when cond is false.
        /// </summary>
        public static void Assert(bool cond, Func<string> msg)
        {
            if (!cond)
                throw new Exception("Assert failed: " + (msg == null ? string.Empty : msg()));
        }

        private static SRandom Rand(SRandom srand)
        {
            return srand ?? SRandom.I;
        }

        private static int DrawIndex(List<int> weights, SRandom rand)
        {
            long total = 0;
            foreach (var w in weights)
            {
                if (w > 0)
                    total += w;
            }

            if (total <= 0)
                return -1;

            var roll = rand.NextLong(total);
            for (int i = 0; i < weights.Count; i++)
            {
                if (weights[i] <= 0)
                    continue;
                if (roll < weights[i])
                    return i;
                roll -= weights[i];
            }

            return -1;
        }
    }
}
