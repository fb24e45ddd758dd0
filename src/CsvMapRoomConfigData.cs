/*
 * Holds one map-configuration row in which each room-type column is a '*'-separated pair of
 * integers, and reads either half on demand. GetRoomTypeWidth parses the first half of the chosen
 * type's cell and GetRoomTypeMaxCount parses the second. Nothing is cached, so every call splits
 * and parses the text again. Room types that neither switch handles yield 0.
 */
using System;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    ///     地图配置数据
    /// </summary>
    public class CsvMapRoomConfigData : CsvBase
    {
        /// <summary>
        /// Cell text such as "12*3": the part before the '*' is returned as the width and the part
        /// after it as the max count.
        /// </summary>
        public string nomal;
        public string wide;
        public string tall;
        public string L1;
        public string L2;
        public string L3;
        public string L4;
        public string Large;
        public int RoomMaxNum;

        /// <summary>
        /// Separator between the two integers of each room-type cell; both readers split on it.
        /// </summary>
        private const char SplitDot = '*';

        /// <summary>
        ///     根据RoomType获取宽度
        /// </summary>
        /// <param name="roomType"></param>
        /// <returns></returns>
        public int GetRoomTypeWidth(MapRoomType roomType)
        {
            // Each case reads its own room type's cell.
            switch (roomType)
            {
                case MapRoomType.nomal:
                    return int.Parse(nomal.Split(SplitDot)[0]);
                case MapRoomType.wide:
                    return int.Parse(wide.Split(SplitDot)[0]);
                case MapRoomType.tall:
                    return int.Parse(tall.Split(SplitDot)[0]);
                case MapRoomType.L1:
                    return int.Parse(L1.Split(SplitDot)[0]);
                case MapRoomType.L2:
                    return int.Parse(L2.Split(SplitDot)[0]);
                case MapRoomType.L3:
                    return int.Parse(L3.Split(SplitDot)[0]);
                case MapRoomType.L4:
                    return int.Parse(L4.Split(SplitDot)[0]);
                case MapRoomType.Large:
                    return int.Parse(Large.Split(SplitDot)[0]);
                // Any other MapRoomType value falls through to 0 rather than throwing.
                default:
                    return 0;
            }
        }

        /// <summary>
        ///     获取最大数量
        /// </summary>
        /// <param name="roomType"></param>
        /// <returns></returns>
        public int GetRoomTypeMaxCount(MapRoomType roomType)
        {
            // Mirrors GetRoomTypeWidth but takes index 1, so "12*3" returns 3. A cell with no '*'
            // has no index 1, and reading it throws.
            switch (roomType)
            {
                case MapRoomType.nomal:
                    return int.Parse(nomal.Split(SplitDot)[1]);
                case MapRoomType.wide:
                    return int.Parse(wide.Split(SplitDot)[1]);
                case MapRoomType.tall:
                    return int.Parse(tall.Split(SplitDot)[1]);
                case MapRoomType.L1:
                    return int.Parse(L1.Split(SplitDot)[1]);
                case MapRoomType.L2:
                    return int.Parse(L2.Split(SplitDot)[1]);
                case MapRoomType.L3:
                    return int.Parse(L3.Split(SplitDot)[1]);
                case MapRoomType.L4:
                    return int.Parse(L4.Split(SplitDot)[1]);
                case MapRoomType.Large:
                    return int.Parse(Large.Split(SplitDot)[1]);
                default:
                    return 0;
            }
        }
    }
}
