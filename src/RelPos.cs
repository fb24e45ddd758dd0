namespace Dradavio
{
    public enum RelPos
    {
        /// <summary>
        /// Same is the zero value: both positions are on one spot.
        /// </summary>
        Same = 0,
        Up,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight,
    }
}
