/*
 * Registers rooms by Tid, tracks the current room, and finds the room that owns a given world grid
 * cell.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class MapRoomsManager : SingletonObj<MapRoomsManager>
    {
        public Dictionary<string, MapRoomData> MapRooms = new Dictionary<string, MapRoomData>();
        public MapRoomData CurMapRoomData { get; private set; }

        public void EnterMapRoom(MapRoomData roomData)  // 进入 房间
        {
            // The current room is set as given, without checking that it is registered.
            CurMapRoomData = roomData;
        }

        public void AddRoom(MapRoomData roomData)
        {
            if (roomData == null) { Debug.LogError("can not add null roomdata"); return; }

            // Duplicate Tids are ignored, so the first room registered under an id is kept.
            if (MapRooms.ContainsKey(roomData.Tid)) { return; }
            MapRooms.Add(roomData.Tid, roomData);
        }

        public MapRoomData GetRoomData(string tid)
        {
            if (MapRooms.ContainsKey(tid))
            {
                return MapRooms[tid];
            }
            return null;
        }

        public MapRoomData GetMapRoomFromGridPos(Vector2Int gridPos)
        {
            // Linear scan of every room's cells in dictionary order, where the first room holding
            // the position wins; every registered room must already have RoomGrids built.
            foreach (var roomData in MapRooms.Values)
            {
                var row = roomData.RoomGrids;
                var lenX = row.GetUpperBound(0);
                var lenY = row.GetUpperBound(1);
                for (int i = row.GetLowerBound(0); i <= lenX; i++)
                {
                    for (int j = row.GetLowerBound(1); j <= lenY; j++)
                    {
                        if (row[i, j].GridPos == gridPos)
                        {
                            return roomData;
                        }
                    }
                }
            }
            // A miss logs a warning and returns null.
            Debug.LogWarning($"cant find maproom at {gridPos}");
            return null;
        }

    }
}
