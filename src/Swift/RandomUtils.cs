namespace Swift
{
    /// <summary>
    /// Unseeded random numbers for looks only (nothing replayed depends on them).
    /// </summary>
    public static class RandomUtils
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// A float from min to max.
        /// </summary>
        public static float Random(int min, int max)
        {
            return (float)(min + random.NextDouble() * (max - min));
        }
    }
}
