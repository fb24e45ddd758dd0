/*
 * Provides GetAtTime, which picks the reward row covering a given minute from the loaded table.
 */
namespace Dradavio
{

    /// <summary>
    /// 记录游戏时间节点对应的一些奖励数值
    /// </summary>
    public class CsvTimeRelatedReward : CsvBase
    {
        public int id; // 游戏分钟时间
        public int skill;  // 技能点
        public int bronze;  // 铜箱子
        public int silver;
        public int gold;
        public int bronze_probability;
        public int bronze_min;
        public int bronze_max;
        public int silver_probability;
        public int silver_min;
        public int silver_max;
        public int gold_probability;
        public int gold_min;
        public int gold_max;
        public int exp;  // 经验
        public int extra_cell;  // 额外格子




        public static CsvTimeRelatedReward GetAtTime(int min) {
            var dic = CsvManager.Instance.GetCsvTimeRelatedRewards();

            // The int.MaxValue key is read directly instead of being searched for.
            if (min == int.MaxValue) {
                return dic[int.MaxValue];
            }

            CsvTimeRelatedReward csv = null;
            // Returns the first row, in enumeration order, whose key exceeds min. If the keys
            // enumerate as 5, 10, 15, min 10 gives row 15 and min 3 gives row 5.
            foreach (var kv in dic) {
                if (kv.Key > min) {
                    csv = kv.Value;
                    break;
                }
            }

            if (csv == null) {
                UnityEngine.Debug.LogError(string.Format("can not find CsvTimeRelatedReward data for time {0}", min));
                // When no later row exists, an error is logged and a new row with every field at 0
                // is returned instead of null.
                csv = new CsvTimeRelatedReward();
            }

            return csv;
        }
    }

}
