/*
 * Holds only an id and its integer weight, with no parsing or logic.
 */
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 游戏类型权重
    /// </summary>
    public class CsvWeightGameType : CsvBase
    {
        public int id;
        public int weight;
    }
}
