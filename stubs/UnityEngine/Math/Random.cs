// Stand-in for UnityEngine (Unity engine): Random. Holds only what src/ calls.
using System;

namespace UnityEngine
{
    /// <summary>Unity's global random generator, seedable with InitState.</summary>
    public static class Random
    {
        private static System.Random s_Rng = new System.Random();

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        /// <summary>A float in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>An int in [minInclusive, maxExclusive).</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return s_Rng.Next(minInclusive, maxExclusive);
            // Unity: with max < min the result lies in (max, min].
            return maxExclusive + 1 + s_Rng.Next(0, minInclusive - maxExclusive);
        }

        /// <summary>A float in [0, 1] (both ends inclusive, as Unity's).</summary>
        public static float value
        {
            get { return (float)(s_Rng.Next(0, 16777217) / 16777216.0); }
        }

    }
}
