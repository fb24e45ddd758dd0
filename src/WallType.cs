namespace Dradavio
{
    public enum WallType
    {
        /// <summary>
        /// Wall is 0, the value of a fresh RoomGridBuildData.Walls entry: every side of a cell is a
        /// wall until it is made a door, removed (None) or an inner wall.
        /// </summary>
        Wall = 0,
        None = 1,
        InWall = 2,
        Door = 3,
    }
}
