/*
 * Holds one room's state: its map definition, grid cells, door sides, floor rectangles and the
 * actors currently in it, with queries over those actors. MapRoomTypeBuild fills RoomGrids and
 * DoorsPos, and MapRoomBuild fills RectOutWall or MapWithOutWall. MapUnitData describes one grid
 * cell and serialises it as a position pair plus a gap flag.
 */
using Swift;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 新地图系统
    /// </summary>
    public class MapRoomData : SerializableData
    {
        public string Tid;
        public MapData MapData;
        private List<Actor> Actors = new List<Actor>();
        private Player player;
        public bool HasGap;
        public MapUnitData[,] RoomGrids;   //房间 房间构成 地图的格子数据数组
        public bool IsNorMormalMap;
        public Vector3 WroldPos;

        public MapRoomType MapRoomType;
        public MapMode MapMode;
 
        public string MapResId;
        public Rect RectOutWall;
        public List<Rect> MapWithOutWall = new List<Rect>();

        /// <summary>
        /// Door sides as pairs of world grid position and side index 0..3 (down, right, up, left);
        /// SpilitRoomType looks them up by exact pair.
        /// </summary>
        public List<KeyValuePair<Vector2Int, int>> DoorsPos = new List<KeyValuePair<Vector2Int, int>>();
        public CsvDifficulty CsvDifficulty;

        public Player Player { get => player; }
        /// <summary>
        /// Cells across and up after removing a 12-unit margin: width 156 gives (156-12)/24 = 6,
        /// and height 48 gives (48-12)/12 = 3.
        /// </summary>
        public int RoomGrid_Row { get => (MapData.Width - 12) / 24; }
        public int RoomGrid_Col { get => (MapData.Height - 12) / 12; }
        public Vector2Int RoomPos
        {
            // Reading this before RoomGrids is built throws.
            get => RoomGrids[0, 0].GridPos;
        }
        public List<Actor> GetAllActor => Actors;

        public List<Actor> GetAllEnemys(Actor actor, Func<Actor, bool> filter)
        {
            var actors = new List<Actor>();
            foreach (var actor1 in Actors)
            {
                // Only actors that the given actor treats as enemies are considered, and the
                // filter, when present, narrows them further.
                if (actor.IsEnemy(actor1))
                {
                    if (filter == null || filter(actor1))
                    {
                        actors.Add(actor1);
                    }
                }
            }
            return actors;
        }
        public void AddActor(Actor actor)
        {
            // AddActor and RemoveActor keep actor.Map pointing at this room while the actor is
            // listed.
            Actors.Add(actor);
            actor.Map = this;
        }
        public void RemoveActor(Actor actor)
        {
            Actors.Remove(actor);
            actor.Map = null;
        }
        public List<Actor> GetActorsInRange(Actor actor, float dis, Func<Actor, bool> filter = null)
        {
            var res = new List<Actor>();
            // A negative range returns an empty list, and the strict comparison below excludes an
            // actor exactly dis away.
            if (dis < 0)
            {
                return res;
            }
            foreach (var actor1 in Actors)
            {
                if (actor1.Distance(actor) < dis)
                {
                    if (filter == null || filter(actor1))
                    {
                        res.Add(actor1);
                    }
                }
            }
            return res;
        }
        public MapRoomData(MapData data, CsvDifficulty csv)
        {
            MapData = data;
            Tid = data.Name;
            MapResId = csv.res;
            CsvDifficulty = csv;
        }
        //数据同步
        protected override void Sync()
        {
            // Only these four fields are written or read; grids, doors, floor rects and the player
            // are not part of the synced state.
            BeginSync();

            SyncString(ref Tid);

            SyncObj(ref MapData);
            SyncListObj(ref Actors);
            SyncEnum(ref MapRoomType);

            EndSync();
        }


    }


    // 地图数据 (房间-》网格(子房间)-》墙)  构建一份有序数据，从头构建地图
    // 定义  房间 格子这种顺序 只是因为 地图配置的 build方式为 左下角 上方延伸 然后再右方移动一格 上方延伸      
    public class MapUnitData : SerializableData
    {
        KeyValuePair<int, int> data;
        public Vector2Int GridPos { get; set; } // 方格的 本地网格坐标
        public bool IsGap;
        /// <summary>
        /// Not synced; GetWallUIResID reads it to locate the corner cells of the room.
        /// </summary>
        public Vector2Int RoomSize;
        protected override void Sync()
        {
            BeginSync();

            if (IsWrite)
            {
                data = new KeyValuePair<int, int>(GridPos.x, GridPos.y);
            }
            SyncKeyPairII(ref data);
            SyncBool(ref IsGap);
            if (!IsWrite)
            {
                // When reading, GridPos is rebuilt from the pair; when writing, the pair is
                // taken from GridPos.
                GridPos = new Vector2Int(data.Key, data.Value);
            }

            EndSync();
        }
    }
}
