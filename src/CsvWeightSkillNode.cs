/*
 * Weighted skill-node row whose QualityDic maps each rarity to a concrete skill node id; asking
 * for an unmapped rarity throws KeyNotFoundException.
 */
using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    public class CsvWeightSkillNode : CsvBase
    {
        public int id;
        public int node_big_type;

        public int node_type;
        public string name;

        public int weight;
        public Difficulty min_difficulty;

        public Dictionary<SkillNodeRarity, int> QualityDic = new Dictionary<SkillNodeRarity, int>();

        public int GetCsvSkillNodeId(SkillNodeRarity rarity)
        {
            return QualityDic[rarity];
        }
    }
}
