using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Builds a room's cell grid from its map size. A room is cut into cells of
    /// MapRoomBuild.Grid_W x Grid_H inside a 12-unit border; grid positions count cells, and a room
    /// whose first cell is at grid (gx, gy) sits at world (gx * (Grid_W + Map_Gap), gy * (Grid_H +
    /// Map_Gap)).
    /// </summary>
    public static class MapBuildHelper
    {
        /// <summary>
        /// Whether rooms get doors between cells and toward other rooms. Rooms are built singly, so
        /// no doors are made.
        /// </summary>
        public static bool needCalDoor = false;

        /// <summary>
        /// The room kind named in the map id, e.g. "map3_wide" or "map_L2_a" give wide and L2; ids
        /// without one give unKnow.
        /// </summary>
        public static MapRoomType GetMapRoomTypefromMapName(string mapName)
        {
            if (string.IsNullOrEmpty(mapName))
            {
                return MapRoomType.unKnow;
            }
            foreach (var part in mapName.Split('_'))
            {
                if (part.Length > 0 && !char.IsDigit(part[0]) && Enum.TryParse(part, out MapRoomType type) && Enum.IsDefined(typeof(MapRoomType), type))
                {
                    return type;
                }
            }
            return MapRoomType.unKnow;
        }

        /// <summary>
        /// Cells indexed [row (y), column (x)], as MapRoomBuild reads them, at grid positions
        /// origin + (x, y); at least one cell even for a map smaller than one.
        /// </summary>
        public static MapUnitData[,] GetMapLocalGridDatas(MapRoomData roomData, Vector2Int origin)
        {
            int columns = Math.Max(1, roomData.RoomGrid_Row);
            int rows = Math.Max(1, roomData.RoomGrid_Col);
            var grids = new MapUnitData[rows, columns];
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    grids[y, x] = new MapUnitData
                    {
                        GridPos = origin + new Vector2Int(x, y),
                        IsGap = false,
                        RoomSize = new Vector2Int(columns, rows),
                    };
                }
            }
            return grids;
        }

        /// <summary>
        /// The (cell, side) pairs on the room's outline that take a door: every side of a non-gap
        /// cell with no cell of the room beyond it. Empty while needCalDoor is off.
        /// </summary>
        public static IEnumerable<KeyValuePair<Vector2Int, int>> GetMapRoomDoors(MapRoomData roomData)
        {
            var doors = new List<KeyValuePair<Vector2Int, int>>();
            if (!needCalDoor || roomData.RoomGrids == null)
            {
                return doors;
            }
            var cells = new HashSet<Vector2Int>();
            foreach (var grid in roomData.RoomGrids)
            {
                cells.Add(grid.GridPos);
            }
            var dirs = MapUnitHelper.GridLoopsDir();
            foreach (var grid in roomData.RoomGrids)
            {
                foreach (var door in MapUnitHelper.GetGridDoorInfo(grid))
                {
                    if (!cells.Contains(grid.GridPos + dirs[door.Value]))
                    {
                        doors.Add(door);
                    }
                }
            }
            return doors;
        }

        /// <summary>
        /// Stores the room's world position in WroldPos and returns it.
        /// </summary>
        public static Vector3 CalculateMapWorldPos(MapRoomData roomData)
        {
            var pos = Vector3.zero;
            if (roomData.RoomGrids != null && roomData.RoomGrids.Length > 0)
            {
                var grid = roomData.RoomPos;
                pos = new Vector3(grid.x * (MapRoomBuild.Grid_W + MapRoomBuild.Map_Gap), grid.y * (MapRoomBuild.Grid_H + MapRoomBuild.Map_Gap), 0);
            }
            roomData.WroldPos = pos;
            return pos;
        }
    }
}
