namespace Dradavio
{
    public enum Difficulty
    {
        /// <summary>
        /// The number is the tid of the Difficulty.csv row, and it is saved, shown and compared:
        /// First is below One, One to Five are shown as their number, Daily is tid 6 (the row the daily detail reads).
        /// Train is the training map, tid 10000.
        /// </summary>
        First = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        YeGuangBai = 7,
        Daily = 6,
        Train = 10000,
    }
}
