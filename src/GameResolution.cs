namespace Dradavio
{
    public enum GameResolution
    {
        /// <summary>
        /// Saved by number in the game data. Fullscreen is 0, so new game data starts fullscreen; the
        /// settings screen lists the values in this order.
        /// </summary>
        Fullscreen = 0,
        W960_H540 = 1,
        W1280_H720 = 2,
        W1600_H900 = 3,
        W1920_H1080 = 4,
    }
}
