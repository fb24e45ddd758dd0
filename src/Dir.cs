namespace Dradavio
{
    public enum Dir
    {
        /// <summary>
        /// Down, Right, Up, Left are 1 to 4, so (int)dir - 1 is the wall index of MapRoomBuild, in
        /// the order of MapUnitHelper.GridLoopsDir (down, right, up, left).
        /// </summary>
        Down = 1,
        Right = 2,
        Up = 3,
        Left = 4,
        UpLeft = 5,
        UpRight = 6,
        DownLeft = 7,
        DownRight = 8,
    }
}
