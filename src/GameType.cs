namespace Dradavio
{
    public enum GameType
    {
        /// <summary>
        /// The number is the id of the WeightGameType.csv row and is saved; Unknown is the zero value.
        /// </summary>
        Unknown = 0,
        AbaAba = 1,
        Survival = 2,
        Standard = 3,
        Punish = 4,
    }
}
