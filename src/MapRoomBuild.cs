/*
 * Turns a room's grid layout into wall and door actors and records its floor rectangles.
 * BuildMapWall is the entry point. SpilitRoomType makes one RoomGridBuildData per grid cell and
 * marks door sides from the room's DoorsPos; when MapBuildHelper.needCalDoor is set, it also
 * clears or converts the walls that neighbouring cells share. BuildWallAndDoor then spawns actors
 * for each remaining side, using the helpers for resource name, actor id and position, and
 * CalMapRect adds each non-gap cell's 24x12 floor rect to MapWithOutWall. Rooms not flagged
 * IsNorMormalMap skip all of this and get a single inset rectangle; the wall-id cache and the
 * debug colour counter persist on the singleton across rooms.
 */
using System;
using System.Collections.Generic;
using UnityEngine; 
using SuperTiled2Unity;

namespace Dradavio
{
    /// <summary>
    /// 房间内 墙门 地面。   依赖 MapBuildHelper  
    /// </summary>
    public class MapRoomBuild : SingletonObj<MapRoomBuild>
    {
        /// <summary>
        /// Cell size in map units: each grid cell is Grid_W wide and Grid_H tall, and the position
        /// helpers reach a cell edge with their integer halves, 12 and 6.
        /// </summary>
        public const int Grid_W = 24;
        public const int Grid_H = 12;
        /// <summary>
        /// Width of the wall band around a cell; half of it (1.5) is added beyond the half-cell to
        /// put a wall in the middle of that band.
        /// </summary>
        public const int Wall_Gap = 3;   // 门缝
        public const int Map_Gap = 1; // 房间之间的间隔

        //生成4周的墙，记录地面区域
        public void BuildMapWall(MapRoomData roomdata)
        {
            // Non-normal maps get no grid walls: their floor is the whole map inset by Wall_Gap on
            // every side, so a 156x48 map gives Rect(3, 3, 150, 42).
            if (!roomdata.IsNorMormalMap)
            {
                roomdata.RectOutWall = new Rect(Wall_Gap, Wall_Gap, roomdata.MapData.Width - Wall_Gap * 2, roomdata.MapData.Height - Wall_Gap * 2);
                return;
            }
            var width = roomdata.MapData.Width ;    //房间的 宽
            var height = roomdata.MapData.Height ; //房间的 高

            var gridBuildDatas = SpilitRoomType(roomdata);             //构建本房间 的格子数据

            //一 计算门 信息   通过方格数据的网格pos  得到门的位置和方向
            if (MapBuildHelper.needCalDoor)  //需要构建 门
            {
                // Walls and doors are spawned only when doors are calculated; the list still feeds
                // the floor pass below either way.
                foreach (var gridData in gridBuildDatas)
                {
                    BuildWallAndDoor(gridData);
                }
            }
            // 记录地面区域
            foreach (var gridData in gridBuildDatas)
            {
                // Floor rects are recorded for every non-gap cell, whether or not walls were
                // built.
                CalMapRect(gridData, roomdata);
            } 

        }
          
        //生成一个组格子的 墙或门
        void BuildWallAndDoor(RoomGridBuildData buildData)
        {
            // Gap cells spawn nothing, so a wall shared with a gap cell appears only from the
            // non-gap side, which DealGridWall set to InWall.
            if (buildData.IsGap) { return; }
            var parent = MapSceneManager.CurMapScene.MapActorTrans;
            //生成墙 
            var Gridinfo = buildData.UIInfo;


            // Each side is handled on its own; index i runs down, right, up, left, as the door
            // directions set below show.
            for (int i = 0; i < buildData.Walls.Length; i++)
            {
                if (buildData.Walls[i] == (int)WallType.None) continue;

                string wallResId = GetWallUIResID(buildData, i);
                var pos = GetWallPos(buildData, i);
                // A door side still gets a wall piece first, whose resource name ends in _1
                // instead of _0, and the door actor is placed with it.
                SingletonObj<ActorFactory>.I.CreateActorAndAdd(GetWallID(wallResId), pos.x, pos.y, null);

                //生成门
                if (buildData.Walls[i] == (int)WallType.Door)
                {
                    int DoorID = GetDooorID(buildData, i);
                    var doorPos = GetDoolPos(buildData, i);
                    // The door is created without being added and is registered with ActorManager
                    // only after its Dir is set.
                    Actor door = SingletonObj<ActorFactory>.I.CreateActor(DoorID, doorPos.x, doorPos.y);
                    if (i == 2)
                    {
                        door.Dir = Dir.Up;
                    }
                    if (i == 0)
                    {
                        door.Dir = Dir.Down;
                    }
                    if (i == 3)
                    {
                        door.Dir = Dir.Left;
                    }
                    if (i == 1)
                    {
                        door.Dir = Dir.Right;
                    }
                    SingletonObj<ActorManager>.I.AddActor(door);
                }

            }
        }

        // 拆分 每个房间构建数据
        List<RoomGridBuildData> SpilitRoomType(MapRoomData roomData)
        {
            // Returns one entry per element of RoomGrids, gap cells included, walking the first
            // dimension in the outer loop and the second in the inner.
            var BuildDatas = new List<RoomGridBuildData>();
            var mapstr = roomData.MapResId.Split('_');
            if (mapstr.Length < 1)
            {
                Debug.LogError("unknow  mapName  " + roomData.MapData.Name);
            }
            // The part of MapResId before the first underscore, with "map" removed, becomes the
            // UIInfo prefix of every wall resource name; for example "map3_a" gives "3".
            var mapInfo = mapstr[0].Replace("map", "");



            var row = roomData.MapData.Width  / MapRoomBuild.Grid_W;  //  6格子 列数
            var col = roomData.MapData.Height  / MapRoomBuild.Grid_H; //  3 行数


            if (roomData.RoomGrids.Length < 1)
            {
                Debug.LogError("error in MaproomBuld id = " + roomData.Tid + " , RoomGrids.Count <= 0");
            }
            for (int c = 0; c < roomData.RoomGrids.GetLength(0); c++)   // 循环每个格子（房间构成地图的方格） 3行 6列
            {
                for (int r = 0; r < roomData.RoomGrids.GetLength(1); r++)   // 循环每个格子（房间构成地图的方格）
                {
                    // 构建 方格
                    var curGrid = roomData.RoomGrids[c, r];
                    var buildData = new RoomGridBuildData();
                    BuildDatas.Add(buildData);
                    buildData.MapGridData = curGrid;
                    // Coordinates are made relative to RoomGrids[0,0], so the first cell is (0,0)
                    // wherever the room sits in the world grid; the corner checks in
                    // GetWallUIResID depend on this.
                    buildData.GridLocalPos = curGrid.GridPos - roomData.RoomGrids[0, 0].GridPos;
                    if (curGrid.IsGap)   //如果是门缝
                    {
                        buildData.IsGap = true;
                    }
                    else
                    {
                        // Cell centre, with 15 = Wall_Gap + Grid_W/2 and 9 = Wall_Gap + Grid_H/2;
                        // the second index r drives x and the first index c drives y, so cell
                        // (c=0, r=1) is centred at (39, 9).
                        var localX = 15 + MapRoomBuild.Grid_W * r;
                        var localZ = 9 + MapRoomBuild.Grid_H * c;
                        buildData.LocalPos = new Vector3(localX, localZ, roomData.WroldPos.z);

                        //是否门
                        for (int i = 0; i < 4; i++)
                        {
                            // A side is a door only if DoorsPos holds this cell's world GridPos
                            // paired with side index i; DealGridWall may overwrite the mark
                            // afterwards.
                            if (roomData.DoorsPos.Contains(new KeyValuePair<Vector2Int, int>(curGrid.GridPos, i)))
                            {
                                buildData.Walls[i] = (int)WallType.Door;
                            }
                        }
                        buildData.UIInfo =  mapInfo;
                    }

                }
            }


            if (!MapBuildHelper.needCalDoor) { return BuildDatas; }  //不需要构建 门 则 直接返回 不处理重叠墙

            // 创建完房间数据  墙重叠处理
            if (BuildDatas.Count > 1)
            {
                // Each unordered pair is compared once, so the cost is quadratic in cell count;
                // DealGridWall ignores pairs that are not direct neighbours.
                for (int i = 0; i < BuildDatas.Count; i++)
                {
                    for (int j = i + 1; j < BuildDatas.Count; j++)
                    {
                        DealGridWall(BuildDatas[i], BuildDatas[j]);
                    }
                }
            }
            return BuildDatas;
        }

        // 处理格子 重叠墙
        void DealGridWall(RoomGridBuildData g1, RoomGridBuildData g2)
        {
            //判断是否为 房间间隔
            var isGap = g1.IsGap || g2.IsGap;

            // 保证 index1 较小

            if (g1.GridLocalPos.x + g1.GridLocalPos.y * 10 > g2.GridLocalPos.x + g2.GridLocalPos.y * 10)
            {
                var data = g1;

                g1 = g2;
                g2 = data;
            }

            // After the swap, g1 has the smaller key x + y*10, which orders cells by row and then
            // column while local x stays below 10. Adjacent pairs then differ by exactly (1,0) or
            // (0,1). A pair like (1,0) and (0,1) gives (-1,1), whose magnitude of about 1.41 makes
            // it skip.
            Vector2 dir = g2.GridLocalPos - g1.GridLocalPos;

            if (dir.magnitude > 1)  //不相邻
            {
                return;
            }
            //对于 g1 ： x++    墙为 右方墙
            //对于 g1 ： y++    墙为 上方墙 
            //对于 g2 ： y--    墙为 下方墙 
            //对于 g2 ： x--    墙为 左方墙 
            if (dir.x > 0)
            {
                // Horizontal neighbours share g1's right side and g2's left side. Between two
                // floor cells the wall becomes None, replacing any door mark. Next to a gap cell
                // both sides become InWall, though only the non-gap cell's side is built.
                g1.Walls[1] = isGap ? (int)WallType.InWall : (int)WallType.None;
                g2.Walls[3] = isGap ? (int)WallType.InWall : (int)WallType.None;
            }
            else
            {
                // Vertical neighbours share g1's up side and g2's down side, under the same
                // None/InWall rule.
                g1.Walls[2] = isGap ? (int)WallType.InWall : (int)WallType.None;
                g2.Walls[0] = isGap ? (int)WallType.InWall : (int)WallType.None;
            }
        }




        /// 创建 一个网格格子 中的 单个 墙信息
        string GetWallUIResID(RoomGridBuildData buildData, int index)
        {
            if (buildData.Walls[index] == (int)WallType.None)
            {
                return null;
            }
            // Name layout is UIInfo, then "_" plus the side or corner, then "_n" or "_s", then
            // "_1" or "_0", then "-1". With UIInfo "3", a bottom door gives "3_down_n_1-1", and an
            // InWall on the right of cell (0,0) gives "3_rightdown_s_0-1".
            var id = buildData.UIInfo;
            string wallType = "_";
            // Outer walls and doors use "n"; any other type, such as InWall, uses "s".
            string dir = "_" + (buildData.Walls[index] == (int)WallType.Wall || buildData.Walls[index] == (int)WallType.Door ? "n" : "s");
            var size = buildData.MapGridData.RoomSize;
            // 判断 大小 基于 12格子的 size
            if (buildData.Walls[index] == (int)WallType.InWall)
            {
                // InWall pieces are named by corner cell of the RoomSize block plus side: (0,0),
                // (size.x-1,0), (0,size.y-1) and (size.x-1,size.y-1), each matched on two sides.
                // An InWall anywhere else keeps the bare "_" suffix.
                if (buildData.GridLocalPos == Vector2Int.zero && index == (int)Dir.Right - 1)
                {
                    wallType += "rightdown";
                }

                if (buildData.GridLocalPos == Vector2Int.zero && index == (int)Dir.Up - 1)
                {
                    wallType += "upleft";
                }

                if (buildData.GridLocalPos == new Vector2Int(size.x - 1, 0) && index == (int)Dir.Left - 1)
                {
                    wallType += "leftdown";
                }
                if (buildData.GridLocalPos == new Vector2Int(size.x - 1, 0) && index == (int)Dir.Up - 1)
                {
                    wallType += "upright";
                }

                if (buildData.GridLocalPos == new Vector2Int(0, size.y - 1) && index == (int)Dir.Down - 1)
                {
                    wallType += "downleft";
                }
                if (buildData.GridLocalPos == new Vector2Int(0, size.y - 1) && index == (int)Dir.Right - 1)
                {
                    wallType += "rightup";
                }

                if (buildData.GridLocalPos == new Vector2Int(size.x - 1, size.y - 1) && index == (int)Dir.Down - 1)
                {
                    wallType += "downright";
                }
                if (buildData.GridLocalPos == new Vector2Int(size.x - 1, size.y - 1) && index == (int)Dir.Left - 1)
                {
                    wallType += "leftup";
                }
            }
            else
            {
                // Outer walls and doors are named only by their side.
                if (index == (int)Dir.Down - 1)
                {
                    wallType += "down";
                }
                else if (index == (int)Dir.Right - 1)
                {
                    wallType += "right";
                }
                else if (index == (int)Dir.Up - 1)
                {
                    wallType += "up";
                }
                else if (index == (int)Dir.Left - 1)
                {
                    wallType += "left";
                }

            }

            string spilit = "_" + (buildData.Walls[index] == (int)WallType.Door ? "1" : "0");

            string wallZoom = "-1";

            return id + wallType + dir + spilit + wallZoom;
        }

        Dictionary<string, int> WallResDic = new Dictionary<string, int>();

        int GetWallID(string resID)
        {
            // The map from prefab to actor id is filled on first use from the CSV actor table,
            // keeping only Wall actors. If there are none it stays empty and the scan repeats on
            // every call, and two Wall actors with the same prefab make Dictionary.Add throw.
            if (WallResDic.Count == 0)
            {
                foreach (var pair in CsvManager.Instance.GetCsvActors())
                {
                    if (pair.Value.type == ActorType.Wall)
                    {
                        WallResDic.Add(pair.Value.prefab, pair.Key);
                    }
                }
            }
            // A name with no matching prefab is logged, and then the indexer below throws
            // KeyNotFoundException.
            if (!WallResDic.ContainsKey(resID))
            {
                Debug.LogError("cant find wall id  by prefab " + resID);
            }
            return WallResDic[resID];
        }

        int GetDooorID(RoomGridBuildData buildData, int index)
        {
            if (buildData.Walls[index] != (int)WallType.Door) { Debug.LogError(string.Format("error when GetDooorID , cur = {0}", buildData.Walls[index])); }
            // The door actor id depends only on the side's axis: bottom and top share one id, left
            // and right share another, and any other index logs an error and returns 0.
            if (index == (int)Dir.Down - 1 || index == (int)Dir.Up - 1)
            {
                return 9001;
            }
            if (index == (int)Dir.Right - 1 || index == (int)Dir.Left - 1)
            {
                return 9004;
            }
            Debug.LogError(string.Format("unknow index {0} . when GetDooorID", index));
            return 0;
        }

        // index : 0-->dir 1-->Down ...

        Vector3 GetWallPos(RoomGridBuildData buildData, int index) //( auto ) 获取  对应格子 某个墙的位置   
        {
            Vector3 pos = buildData.LocalPos;

            var subPos = GetShortSub(buildData, index);
            float x = 0;
            float y = 0;

            // The wall sits beyond the cell edge by half the wall band. For centre (15, 9) that is
            // down (15, 1.5), up (15, 16.5), left (1.5, 9) and right (28.5, 9), before the
            // GetShortSub shift is added.
            if (index == (int)Dir.Down - 1)
            {
                x = buildData.LocalPos.x;
                y = buildData.LocalPos.y - MapRoomBuild.Grid_H / 2 - MapRoomBuild.Wall_Gap / 2f;
            }
            else if (index == (int)Dir.Up - 1)
            {
                x = buildData.LocalPos.x;
                y = buildData.LocalPos.y + MapRoomBuild.Grid_H / 2 + MapRoomBuild.Wall_Gap / 2f;
            }
            else if (index == (int)Dir.Left - 1)
            {
                x = buildData.LocalPos.x - MapRoomBuild.Grid_W / 2 - MapRoomBuild.Wall_Gap / 2f;
                y = buildData.LocalPos.y;
            }
            else if (index == (int)Dir.Right - 1)
            {
                x = buildData.LocalPos.x + MapRoomBuild.Grid_W / 2 + MapRoomBuild.Wall_Gap / 2f;
                y = buildData.LocalPos.y;
            }
            pos = new Vector3(x + subPos.x, y + subPos.y, pos.z);
            return pos;
        }

        Vector3 GetDoolPos(RoomGridBuildData buildData, int index)//( auto ) 获取  对应格子 某个门的位置
        {
            Vector3 pos = buildData.LocalPos;
            float x = 0;
            float y = 0;

            // Door positions come from GridLocalPos, not LocalPos; only z is taken from LocalPos.
            // For cell (0,0) they are down (15, 1.5), up (15, 16.5), left (2.5, 10.5) and right
            // (27.5, 10.5). Top and bottom doors therefore match the wall centre, while side doors
            // sit 1 unit further in and 1.5 higher.
            if (index == (int)Dir.Down - 1)
            {
                x = 15 + 24 * buildData.GridLocalPos.x;
                y = 3f / 2 + (12) * buildData.GridLocalPos.y;
            }
            else if (index == (int)Dir.Up - 1)
            {
                x = 15 + 24 * buildData.GridLocalPos.x;
                y = (buildData.GridLocalPos.y + 1) * (12) + 6 - 3f / 2;
            }
            else if (index == (int)Dir.Left - 1)
            {
                x = 5f / 2 + 24 * buildData.GridLocalPos.x;
                y = 3f / 2 + 9 + 12 * buildData.GridLocalPos.y;
            }
            else if (index == (int)Dir.Right - 1)
            {
                x = (buildData.GridLocalPos.x + 1) * 24 + 6 - 5f / 2;
                y = 3f / 2 + 9 + 12 * buildData.GridLocalPos.y;
            }
            pos = new Vector3(x, y, pos.z);
            return pos;
        }


        //当墙为单一 边时， 为了不和边框重叠，要稍改一下位置 在局部计算只需总格子数边的外 其他情况不修改
        Vector3 GetShortSub(RoomGridBuildData buildData, int index)
        {
            var subPos = Vector3.zero;
            // Only InWall pieces move, sliding along their own wall by half the wall band.
            if (buildData.Walls[index] != (int)WallType.InWall) { return subPos; }

            float x = 0;
            float y = 0;
            var localPos = buildData.GridLocalPos;
            // Side walls move down 1.5 on row 0 and up 1.5 on higher rows; top and bottom walls
            // move left 1.5 on column 0 and right 1.5 on higher columns. For example, the InWall
            // on the right of cell (0,0) moves from (28.5, 9) to (28.5, 7.5).
            if (localPos.y == 0)
            {
                if (index == (int)Dir.Right - 1 || index == (int)Dir.Left - 1)
                {
                    y = -MapRoomBuild.Wall_Gap / 2f;
                }
            }
            if (localPos.x == 0)
            {
                if (index == (int)Dir.Down - 1 || index == (int)Dir.Up - 1)
                {
                    x = -MapRoomBuild.Wall_Gap / 2f;
                }
            }

            if (localPos.y > 0)
            {
                if (index == (int)Dir.Right - 1 || index == (int)Dir.Left - 1)
                {
                    y = MapRoomBuild.Wall_Gap / 2f;
                }
            }
            if (localPos.x > 0)
            {
                if (index == (int)Dir.Down - 1 || index == (int)Dir.Up - 1)
                {
                    x = MapRoomBuild.Wall_Gap / 2f;
                }
            }
            subPos = new Vector3(x, y, 0);
            return subPos;
        }

        /// <summary>
        /// Counts floor cells across every room built by this singleton and is never reset; it only
        /// alternates the debug outline colour.
        /// </summary>
        int i = 0;
        //各个格子创建完 添加地面
        void CalMapRect(RoomGridBuildData buildData, MapRoomData roomData)
        {
            //是门缝
            if (buildData.IsGap)
            {
                return;
            }
            Rect rect = new Rect();

            // The rect is anchored at the cell's lower-left corner, so centre (15, 9) gives
            // Rect(3, 3, 24, 12), which lines up with the Wall_Gap inset used for non-normal maps.
            rect.x = buildData.LocalPos.x - MapRoomBuild.Grid_W / 2;
            rect.y = buildData.LocalPos.y - MapRoomBuild.Grid_H / 2;
            rect.width = MapRoomBuild.Grid_W;// 24;
            rect.height = MapRoomBuild.Grid_H;// 12;
            roomData.MapWithOutWall.Add(rect);

            
            // Debug outline only: alternate cells are drawn green and red in the editor Scene view
            // for 99999 seconds.
            i++;
            Color color = Color.green;
            var centerX = buildData.LocalPos.x;
            var centerY = buildData.LocalPos.y;
            {
                if (i % 2 == 0)
                {
                    color = Color.red;
                }

                // Corners are stored counter-clockwise, with indices 2 and 3 filled out of order,
                // and the modulo closes the loop from the last corner back to the first.
                Vector2[] rectVecs = new Vector2[4];

                rectVecs[0] = new Vector2(centerX - MapRoomBuild.Grid_W / 2, centerY - MapRoomBuild.Grid_H / 2);
                rectVecs[1] = new Vector2(centerX + MapRoomBuild.Grid_W / 2, centerY - MapRoomBuild.Grid_H / 2);
                rectVecs[3] = new Vector2(centerX - MapRoomBuild.Grid_W / 2, centerY + MapRoomBuild.Grid_H / 2);
                rectVecs[2] = new Vector2(centerX + MapRoomBuild.Grid_W / 2, centerY + MapRoomBuild.Grid_H / 2);

                for (int p = 0; p < rectVecs.Length; p++)
                {
                    int nextIndex = (p + 1) % rectVecs.Length;
                    Debug.DrawLine(rectVecs[p], rectVecs[nextIndex], color, 99999);
                }
            }
        }
    }


    // 每个网格构建数据
    public class RoomGridBuildData
    {
        public Vector2Int GridLocalPos; // 方格的 本地网格坐标
        /// <summary>
        /// A new instance starts with all four entries 0; the values are WallType cast to int, in
        /// down, right, up, left order.
        /// </summary>
        public int[] Walls = new int[4];  // index 是 墙方向  index = dir -1
        public bool IsGap;
        public Vector3 LocalPos;  //方格数据 本身的 坐标
        /// <summary>
        /// Prefix for wall resource names; it stays null for gap cells.
        /// </summary>
        public string UIInfo;
        public MapUnitData MapGridData;

    }


}
