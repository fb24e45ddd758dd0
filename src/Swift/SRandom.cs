namespace Swift
{
    /// <summary>
    /// Seeded random numbers (SplitMix64): the same seed gives the same sequence on every machine,
    /// and the state is saved with the object, so a restored SRandom goes on where the saved one
    /// stood.
    /// </summary>
    public class SRandom : SerializableData
    {
        private static readonly System.Random seeder = new System.Random();

        /// <summary>
        /// Shared generator for draws that need not be replayed.
        /// </summary>
        public static SRandom I = new SRandom();

        private int seed;
        private ulong state;

        /// <summary>
        /// The seed this generator started from; it does not change as numbers are drawn.
        /// </summary>
        public int Seed
        {
            get { return seed; }
        }

        /// <summary>
        /// Starts from a fresh seed; read Seed to replay the run.
        /// </summary>
        public SRandom() : this(NewSeed())
        {
        }

        public SRandom(int seed)
        {
            this.seed = seed;
            state = (ulong)(long)seed;
        }

        /// <summary>
        /// 0 to int.MaxValue, inclusive.
        /// </summary>
        public int Next()
        {
            return (int)(NextULong() >> 33);
        }

        /// <summary>
        /// min to max - 1; gives min when max &lt;= min.
        /// </summary>
        public int Next(int min, int max)
        {
            if (max <= min)
                return min;

            return (int)(min + NextLong((long)max - min));
        }

        /// <summary>
        /// 0 to 9999, for chances out of 10000.
        /// </summary>
        public int Next10000()
        {
            return Next(0, 10000);
        }

        /// <summary>
        /// A separate generator at the same point of the same sequence.
        /// </summary>
        public SRandom Clone()
        {
            var r = new SRandom(seed);
            r.state = state;
            return r;
        }

        /// <summary>
        /// 0 to range - 1 (range &gt; 0).
        /// </summary>
        internal long NextLong(long range)
        {
            return (long)(NextULong() % (ulong)range);
        }

        private ulong NextULong()
        {
            unchecked
            {
                state += 0x9E3779B97F4A7C15UL;
                var z = state;
                z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
                z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
                return z ^ (z >> 31);
            }
        }

        private static int NewSeed()
        {
            lock (seeder)
            {
                return seeder.Next();
            }
        }

        protected override void Sync()
        {
            BeginSync();
            SyncInt(ref seed);
            var s = (long)state;
            SyncLong(ref s);
            state = (ulong)s;
            EndSync();
        }
    }
}
