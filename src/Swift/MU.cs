namespace Swift
{
    /// <summary>
    /// Clamp helpers, called both as MU.X(v, bound) and as v.X(bound): SetMin raises v to at least
    /// min, SetMax lowers v to at most max.
    /// </summary>
    public static class MU
    {
        public static int SetMin(this int v, int min)
        {
            return v < min ? min : v;
        }

        public static float SetMin(this float v, float min)
        {
            return v < min ? min : v;
        }

        public static int SetMax(this int v, int max)
        {
            return v > max ? max : v;
        }

        public static float SetMax(this float v, float max)
        {
            return v > max ? max : v;
        }
    }
}
