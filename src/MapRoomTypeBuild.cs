/*
 * Prepares a room's grid data, then triggers wall building, and supplies helpers that describe
 * grid cells and door sides. Build takes the room type, local grid cells and door list from
 * MapBuildHelper, then calls MapRoomBuild.BuildMapWall, which reads DoorsPos and RoomGrids and so
 * needs both filled first. MapUnitHelper maps neighbour offsets to side indices in down, right,
 * up, left order, the same order used for wall and door sides.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 获取MapRoom 的类型 包括  主角四类  + 随机类型 地图数据
    /// </summary>
    //  地图大小显示与图片 显示  默认为  896 * 480（zoom = 1）  
    public class MapRoomTypeBuild : SingletonObj<MapRoomTypeBuild>
    {
        //构建地图基本框架 和 格子数据 存在data中
        public void Build(MapRoomData roomData)
        {
            // A non-null RoomGrids means the room is already built, so a repeat call adds no
            // duplicate doors or actors.
            if (roomData.RoomGrids != null)
            {
                return;
            }

            roomData.MapRoomType = MapBuildHelper.GetMapRoomTypefromMapName(roomData.MapResId);

            roomData.RoomGrids = MapBuildHelper.GetMapLocalGridDatas(roomData, Vector2Int.zero);

            // Doors must be in DoorsPos before BuildMapWall runs, because SpilitRoomType marks
            // door sides from it.
            foreach (var pair in MapBuildHelper.GetMapRoomDoors(roomData))
            {
                roomData.DoorsPos.Add(pair); 
            }

            //门的实际表现部分在 BuildMapWall 处

           
            MapRoomBuild.I.BuildMapWall(roomData);
            
        }

        public List<MapUnitData> GetSquareGridList(int[] info, Vector2Int startGrid)
        {
            var res = new List<MapUnitData>();
            // Describes a 2x2 block from startGrid in the order (0,0), (1,0), (0,1), (1,1); a 0 in
            // info marks that cell as a gap, so info needs at least four entries.
            res.Add(new MapUnitData { GridPos = new Vector2Int(0, 0) + startGrid, IsGap = info[0] == 0 });
            res.Add(new MapUnitData { GridPos = new Vector2Int(1, 0) + startGrid, IsGap = info[1] == 0 });
            res.Add(new MapUnitData { GridPos = new Vector2Int(0, 1) + startGrid, IsGap = info[2] == 0 });
            res.Add(new MapUnitData { GridPos = new Vector2Int(1, 1) + startGrid, IsGap = info[3] == 0 }); 
            return res;
        }
   
    }

    public static class MapUnitHelper
    {
        //相邻两个 数据 是否能生成门
        // 返回 格子 from  的 哪个方向需要创建门  【0，1 ...】
        public static KeyValuePair<Vector2Int, int> GetGridsDoorInfo(MapUnitData from, MapUnitData to)
        {
            int dir = -1;
            if (!GridsIsAdjacent(from.GridPos, to.GridPos))
            {
                // Cells that are not neighbours give ((-1,-1), -1).
                return new KeyValuePair<Vector2Int, int>(new Vector2Int(-1, -1), dir);
            }
            // The side comes from the offset to the neighbour: from (2,3) to (2,4) is up, index 2.
            dir = CalculateDirToIndex(to.GridPos - from.GridPos);
            return new KeyValuePair<Vector2Int, int>(from.GridPos, dir);
        }

        public static List<KeyValuePair<Vector2Int, int>> GetGridDoorInfo(MapUnitData gridData)
        {
            var res = new List<KeyValuePair<Vector2Int, int>>();
            if (gridData.IsGap || !MapBuildHelper.needCalDoor) { return res; }

            for (int i = 0; i < 4; i++)
            {
                // Every side of a non-gap cell is offered as a door candidate.
                res.Add(new KeyValuePair<Vector2Int, int>(gridData.GridPos, i));
            }

            return res;
        }

        public static bool GridsIsAdjacent(Vector2Int a, Vector2Int b)
        {
            if (a == b)
            {
                return false;
            }
            // True only for one step along x or y; diagonal steps have magnitude about 1.41.
            return (a - b).magnitude == 1;
        }

        public static int CalculateDirToIndex(Vector2Int dir)
        {
            var datas = GridLoopsDir();
            for (int i = 0; i < datas.Length; i++)
            {
                if (datas[i] == dir)
                {
                    return i;
                }
            }
            // Any offset that is not a unit step logs an error and returns -1.
            Debug.LogError(string.Format("unknow gridpos {0}", dir));
            return -1;
        }

        public static Vector2Int[] GridLoopsDir()
        {
            return new Vector2Int[] {
            Vector2Int.down,  Vector2Int.right,Vector2Int.up,Vector2Int.left,
            };
        }
    }
}
