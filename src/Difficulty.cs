namespace Dradavio
{
    public enum Difficulty
    {
        /// <summary>
        /// The number is the tid of the Difficulty.csv row, and it is saved, shown and compared:
        /// First is below One, One to Five are shown as their number, YeGuangBai follows Five.
        /// Train is the training map, tid 10000.
        /// </summary>
        First = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        YeGuangBai = 6,
        Daily = 7,
        Train = 10000,
    }
}
