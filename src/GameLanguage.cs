namespace Dradavio
{
    public enum GameLanguage
    {
        /// <summary>
        /// Saved by number in the game data and listed in this order by the settings screen.
        /// </summary>
        Chinese_Simplified = 0,
        Chinese_Traditional = 1,
        English = 2,
        Germany = 3,
        Japanese = 4,
        Russian = 5,
        Spanish = 6,
        Portuguese = 7,
    }
}
