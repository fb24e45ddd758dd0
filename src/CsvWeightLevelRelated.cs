/*
 * CSV row of rarity weights, drop weights per monster type and a reroll cost. A level can shift a
 * rarity draw upward: each level moves weight one tier up while keeping the total, and the draw
 * uses the player's SRandom.
 */
using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    public class CsvWeightLevelRelated : CsvBase
    {
        public int tid;

        public int low;

        public int medium;

        public int high;

        public int normal;

        public int elite;

        public int boss;

        public int reroll_cost;

        #region 
        private Dictionary<SkillNodeRarity, int> ws;

        private Dictionary<SkillNodeRarity, int> weights
        {
            get { return ws ?? (ws = new Dictionary<SkillNodeRarity, int>() { { SkillNodeRarity.Low, low }, { SkillNodeRarity.Medium, medium }, { SkillNodeRarity.High, high } }); }
        }

        private Dictionary<int, Dictionary<SkillNodeRarity, int>> rarityUPDic;
        /// <summary>
        /// Built once from low, medium and high, then cached. With low 60, medium 30 and high 10:
        /// level 0 is 60/30/10, level 1 is 0/60/40 and level 2 is 0/0/100.
        /// </summary>
        private Dictionary<int, Dictionary<SkillNodeRarity, int>> GetRarityUPDic
        {
            get
            {
                if (rarityUPDic != null) return rarityUPDic;
                rarityUPDic = new Dictionary<int, Dictionary<SkillNodeRarity, int>>();
                //lv0
                rarityUPDic.Add(0, new Dictionary<SkillNodeRarity, int>()
                {
                    { SkillNodeRarity.Low, low },
                    { SkillNodeRarity.Medium, medium },
                    { SkillNodeRarity.High, high },
                });
                //lv1 
                rarityUPDic.Add(1, new Dictionary<SkillNodeRarity, int>()
                {
                    { SkillNodeRarity.Low, 0 },
                    { SkillNodeRarity.Medium, low },
                    { SkillNodeRarity.High, high + medium },
                });
                //lv2+
                rarityUPDic.Add(2, new Dictionary<SkillNodeRarity, int>()
                {
                    { SkillNodeRarity.Low, 0 },
                    { SkillNodeRarity.Medium, 0 },
                    { SkillNodeRarity.High, high + medium + low },
                });
                return rarityUPDic;
            }
        }

        public SkillNodeRarity GetRandomOneWithRarityUP(Player p,int _lv)
        {
            // The table holds keys 0, 1 and 2 only. MU.SetMax receives the requested level and the
            // top key 2, and its result must be one of those keys or the lookup throws
            // KeyNotFoundException.
            int _Lv = MU.SetMax(_lv, GetRarityUPDic.Count - 1);
            return GetRarityUPDic[_Lv].GetRandomOneWithWeight(p.SRandom);
        }
        #endregion

        /// <summary>
        /// Boss and EpicBoss share the boss weight; any other monster type gets weight 0.
        /// </summary>
        public int DropWeight(MonsterType monsterType)
        {
            switch (monsterType)
            {
                case MonsterType.Normal:
                    return normal;
                case MonsterType.Elite:
                    return elite;
                case MonsterType.Boss:
                case MonsterType.EpicBoss:
                    return boss;
                default:
                    return 0;
            }
        }

    }
}
