/*
 * Draws a player's random outcomes from weighted CSV tables, always through that player's SRandom:
 * the game type, initial and offered skills and potions, chest drops and their contents, and skill
 * node offers. Init must run first because it sets Instance and fetches the sibling components the
 * draw methods use. Item draws go through RandomItem, which dispatches on the player's game type.
 * The per-mode methods reweight each CSV row through GetRandomItemWithTotalWeight and store their
 * ryuu choices in PlayerGameData on first use, so later draws in the run reuse them. Skill node
 * offers pick an organ type, then a rarity, then a concrete node for each slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class RandomManager : Swift.Component
    {
        // 检索关联管理器
        private BattleSummaryManager  BSM;
        /// <summary>
        /// Filled by Init through GetCom; the draw methods dereference CM and PM, so calling them
        /// before Init fails with a NullReferenceException.
        /// </summary>
        private CsvManager            CM;
        private PlayerManager         PM;
        private LevelManager          LM;

        /// <summary>
        /// Base number of skill node choices on level-up; GetLevelUpSkillNodeNum adds the player's
        /// AdditionalSelect to it.
        /// </summary>
        private const int LevelUpSkillNodeNum = 3;
        /// <summary>
        /// Base number of choices for a purchase; GetPurchaseSkillNodeNum adds AdditionalSelect the
        /// same way.
        /// </summary>
        private const int PurchaseSkillNodeNum = 3;
        private const int RejectLevel = 3;
        
        /// <summary>
        /// Set by Init; a later Init on another instance replaces it.
        /// </summary>
        public static RandomManager Instance { get; private set; }
        
        public override void Init()
        {
            base.Init();
            Instance = this;
            
            BSM = GetCom<BattleSummaryManager>();
            CM = GetCom<CsvManager>();
            PM = GetCom<PlayerManager>();
            LM = GetCom<LevelManager>();
        }

        /// <summary>
        /// Picks the run's game type by CSV weight. Punish gets weight 0 when the stored Punished
        /// flag is set, so Punish can never be drawn twice in a row. &amp;&amp; binds tighter than
        /// ?:, so the zero applies only to the Punish row while the flag is set, and every other
        /// row keeps its weight.
        /// </summary>
        public void RandomGameType(Player p)
        {
            bool forbidPunish = GameData.GetData().Punished;
            int type = CM.GetCsvWeightGameTypes()
                .GetRandomOneWithWeight(kv => kv.Key == (int)GameType.Punish && forbidPunish ? 0 : kv.Value.weight, p.SRandom)
                .Key;
            p.PlayerGameData.GameType = (GameType)type;
            GameData.GetData().Punished = p.PlayerGameData.GameType == GameType.Punish;
        }

        /// <summary>
        /// Draws PM.InitialSkillNum() skills weighted by each row's initial column rather than its
        /// normal weight, and returns their table keys.
        /// </summary>
        public int[] RandomInitialSkill(Player p)
        {
            return CM.GetCsvWeightSkills()
                .GetRandomWithWeight(PM.InitialSkillNum(), kv => kv.Value.initial, p.SRandom)
                .Map(kv => kv.Key);
        }

        /// <summary>
        /// Uses the skill weight table, with the reweighting rules of the player's current game
        /// type.
        /// </summary>
        public int[] RandomSkill(Player p, int num)
        {
            return RandomItem(p, ItemType.Skill, CM.GetCsvWeightSkills(), num);
        }

        /// <summary>
        /// Same as RandomSkill, but uses the potion table.
        /// </summary>
        public int[] RandomPotion(Player p, int num)
        {
            return RandomItem(p, ItemType.Potion, CM.GetCsvWeightPotions(), num);
        }

        /// <summary>
        /// PM.ChestPotionRewardNum() sets how many potions are drawn, and the chest tier picks the
        /// table. Tiers other than Bronze, Silver and Gold throw.
        /// </summary>
        public int[] RandomPotionInChest(Player p, ChestType type)
        {
            int num = PM.ChestPotionRewardNum();
            switch (type)
            {
                case ChestType.Bronze:
                    return RandomItem(p, ItemType.Potion, CM.GetCsvWeightBronzePotions(), num);
                case ChestType.Silver:
                    return RandomItem(p, ItemType.Potion, CM.GetCsvWeightSilverPotions(), num);
                case ChestType.Gold:
                    return RandomItem(p, ItemType.Potion, CM.GetCsvWeightGoldPotions(), num);
                default:
                    throw new Exception($"unknown chest type {type}");
            }
        }

        /// <summary>
        /// PlayerGameData.GameType must already be set, for example by RandomGameType. Game types
        /// without a case, such as GameType.Unknown, throw.
        /// </summary>
        private int[] RandomItem(Player p, ItemType type, Dictionary<int, CsvWeightItem> csvWeight, int num)
        {
            switch (p.PlayerGameData.GameType)
            {
                case GameType.AbaAba:
                    return RandomItemAbaAba(p, type, csvWeight, num);
                case GameType.Survival:
                    return RandomItemSurvival(p, type, csvWeight, num);
                case GameType.Standard:
                    return RandomItemStandard(p, type, csvWeight, num);
                case GameType.Punish:
                    return RandomItemPunish(p, type, csvWeight, num);
                default:
                    throw new Exception($"unknown game type {(int)p.PlayerGameData.GameType}");
            }
        }

        /// <summary>
        /// AbaAba mode ties the run to one ryuu, with AssignedRyuu 0 meaning none has been picked
        /// yet. Once Elapsed/60 exceeds 5, slot 0 tries for a core-part item of that ryuu and the
        /// remaining slots favour the ryuu. Before that point, its core parts are boosted tenfold.
        /// </summary>
        private int[] RandomItemAbaAba(Player p, ItemType type, Dictionary<int, CsvWeightItem> csvWeight, int num)
        {
            int[] resultArr = new int[num];
            PlayerGameData data = p.PlayerGameData;
            // Chosen once, with each ryuu row weighted by Weight(p), and then kept in
            // PlayerGameData for every later call.
            if (data.AssignedRyuu == 0)
            {
                int ryuuId = CM.GetCsvWeightRyuus().GetRandomOneWithWeight(w => w.Value.Weight(p), p.SRandom).Key;
                data.AssignedRyuu = ryuuId;
            }

            if (LevelManager.I.Elapsed/60 > 5)
            {
                CsvRyuuContent ryuuContent = CM.GetCsvRyuuContent(data.AssignedRyuu);
                // The transform keeps only tuples whose ryuu is the assigned one and whose part is
                // Core. Items with no such tuple get weight 0 and cannot be picked.
                int coreOrgan = csvWeight.GetRandomOneWithWeight(kv =>
                    kv.Value.TotalWeight(p, w => w.Item4 * ((w.Item2 == data.AssignedRyuu && w.Item3 == RyuuPart.Core) ? 1 : 0)), p.SRandom).Key;
                // A key of 0 is treated as no core item; that case falls through to the plain draw
                // with doubled weight for the assigned ryuu.
                if (coreOrgan != 0)
                {
                    resultArr[0] = coreOrgan;
                    if (num > 1)
                    {
                        // Tuples of the chosen core item weigh 0, so it is not offered again, and
                        // tuples of the assigned ryuu count double. For example, a tuple with base
                        // weight 10 counts 20 if it belongs to the assigned ryuu and 10 otherwise.
                        int[] otherOrgans = GetRandomItemWithTotalWeight(p, csvWeight,
                            w => w.Item1 != coreOrgan ? w.Item4 * (w.Item2 == data.AssignedRyuu ? 2 : 1) : 0, num - 1);
                        for (int i = 1; i < num; ++i)
                            resultArr[i] = otherOrgans[i - 1];
                    }
                }
                else
                {
                    resultArr = GetRandomItemWithTotalWeight(p, csvWeight,
                        w => w.Item4 * (w.Item2 == data.AssignedRyuu ? 2 : 1), num);
                }
            }
            else
            {
                // Core-part tuples of the assigned ryuu count ten times their base weight, so a
                // base of 3 becomes 30. All other tuples keep their base weight.
                resultArr = GetRandomItemWithTotalWeight(p, csvWeight,
                    w => w.Item4 * ((w.Item2 == data.AssignedRyuu && w.Item3 == RyuuPart.Core) ? 10 : 1), num);
            }
            
            // The shuffle moves the core item out of a fixed first position.
            return resultArr.SwiftRandomSort(p.SRandom);
        }
        
        /// <summary>
        /// Survival mode assigns three ryuus on first use, with null meaning not yet assigned.
        /// Until Elapsed/60 exceeds 8, their core parts are excluded from the draw. After that,
        /// slot 0 tries for a core item of any of the three.
        /// </summary>
        private int[] RandomItemSurvival(Player p, ItemType type, Dictionary<int, CsvWeightItem> csvWeight, int num)
        {
            int[] resultArr = new int[num];
            PlayerGameData data = p.PlayerGameData;
            if (data.AssignedRyuus == null)
            {
                int[] ryuus = CM.GetCsvWeightRyuus()
                    .GetRandomWithWeight(3, kv => kv.Value.Weight(p), p.SRandom)
                    .Map(e => e.Key);
                data.AssignedRyuus = ryuus;
            }
            float remainTime = 8f;
            float elapsedMinutes = LevelManager.I.Elapsed / 60;
            if (elapsedMinutes > remainTime)
            {
                int coreBuild = 0;
                List<int> all_ryuus = new List<int>();
                if (coreBuild != 0)
                {
                    resultArr= GetRandomItemWithTotalWeight(p, csvWeight,
                        w => w.Item4 * (all_ryuus.Contains(w.Item2) ? 4 : 1), num);
                }
                else
                {
                    int coreOrgan = csvWeight.GetRandomOneWithWeight(kv =>
                        kv.Value.TotalWeight(p,
                            w => w.Item4 * ((data.AssignedRyuus.Contains(w.Item2) && w.Item3 == RyuuPart.Core) ? 1 : 0)),
                        p.SRandom).Key;
                    if (coreOrgan != 0)
                    {
                        resultArr[0] = coreOrgan;
                        if (num > 1)
                        {
                            // The remaining slots use base weights, with the chosen core item's
                            // tuples zeroed so it is not offered again.
                            int[] otherOrgans = GetRandomItemWithTotalWeight(p, csvWeight,
                                w => w.Item1 == coreOrgan ? 0 : w.Item4, num - 1);
                            for (int i = 1; i < num; ++i)
                                resultArr[i] = otherOrgans[i - 1];
                        }
                    }
                    else
                    {
                        resultArr = GetRandomItemWithTotalWeight(p, csvWeight,
                            w => w.Item4, num);
                    }
                }
                
            }
            else
            {
                // The multiplier is 0 for core parts of the assigned ryuus and 1 for everything
                // else.
                resultArr = GetRandomItemWithTotalWeight(p, csvWeight,
                    w => w.Item4 * ((data.AssignedRyuus.Contains(w.Item2) && w.Item3 == RyuuPart.Core) ? 0 : 1), num);
            }

            return resultArr.SwiftRandomSort(p.SRandom);
        }
        private int[] RandomItemStandard(Player p, ItemType type, Dictionary<int, CsvWeightItem> csvWeight, int num)
        {
            PlayerGameData data = p.PlayerGameData;
            int[] resultArr = new int[num];
            List<int> core_ryuus = new List<int>();
            if (core_ryuus.Count > 0)
            {
                // MainRyuu 0 means unset. It is drawn only from ryuus in core_ryuus and then kept
                // for the run.
                if (data.MainRyuu == 0)
                {
                    int ryuuId = CM.GetCsvWeightRyuus().GetRandomOneWithWeight(w => core_ryuus.Contains(w.Key) ? w.Value.Weight(p) : 0, p.SRandom).Key;
                    data.MainRyuu = ryuuId;
                }

                // Picks four backup ryuus, once, from rows outside core_ryuus.
                if (data.BackUpRyuu == null)
                {
                    int[] ryuus = CM.GetCsvWeightRyuus()
                        .GetRandomWithWeight(4, w => core_ryuus.Contains(w.Key) ? 0 : w.Value.Weight(p), p.SRandom)
                        .Map(kv => kv.Key);
                    data.BackUpRyuu = ryuus;
                }

                // Tuples belonging to the main or a backup ryuu count double.
                resultArr = GetRandomItemWithTotalWeight(p, csvWeight, 
                    w => w.Item4 * ((w.Item2 == data.MainRyuu || data.BackUpRyuu.Contains(w.Item2)) ? 2 : 1), num);
            }
            else
            {
                // Core-part tuples of every ryuu count double; for example, base 5 becomes 10.
                resultArr = GetRandomItemWithTotalWeight(p, csvWeight,
                    w => w.Item4 * (w.Item3 == RyuuPart.Core ? 2 : 1), num);
            }
            
            return resultArr.SwiftRandomSort(p.SRandom);
        }

        private int[] RandomItemCheat(Player p, ItemType type, Dictionary<int, CsvWeightItem> csvWeight, int num)
        {
            PlayerGameData data = p.PlayerGameData;
            int[] resultArr = new int[num];
            
            return resultArr.SwiftRandomSort(p.SRandom);
        }
        
        private int[] RandomItemPunish(Player p, ItemType type, Dictionary<int, CsvWeightItem> csvWeight, int num)
        {
            PlayerGameData data = p.PlayerGameData;
            int[] resultArr = new int[num];
            
            return resultArr.SwiftRandomSort(p.SRandom);
        }

        /// <summary>
        /// Shared weighted draw for items. Each tuple is (item id, ryuu id, part, base weight), and
        /// the transform turns a tuple into its adjusted weight. Each row's weight is its
        /// TotalWeight under the transform, and the method returns the keys of the num rows drawn.
        /// </summary>
        private int[] GetRandomItemWithTotalWeight(Player p, Dictionary<int, CsvWeightItem> csvWeight, Func<(int, int, RyuuPart, int), int> trans, int num)
        {
            return csvWeight
                .GetRandomWithWeight(num, kv => kv.Value.TotalWeight(p, trans), p.SRandom)
                .Map(kv => kv.Key);
        }

        /// <summary>
        /// Normal monsters roll against PM.BronzeChestDropProbability(). Elite monsters always drop
        /// Silver, and Boss and EpicBoss always drop Gold. Any other type returns false, and ct
        /// stays at the Bronze value set first, which the out parameter requires.
        /// </summary>
        public bool CheckChestDrop(Player p, MonsterType type, out ChestType ct)
        {
            ct = ChestType.Bronze;
            switch (type)
            {
                case MonsterType.Normal:
                    ct = ChestType.Bronze;
                    return p.SRandom.Next10000() < PM.BronzeChestDropProbability();
                case MonsterType.Elite:
                    ct = ChestType.Silver;
                    return true;
                case MonsterType.Boss:
                case MonsterType.EpicBoss:
                    ct = ChestType.Gold;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The result holds (potion ids, chest type, tech points, give-up reward). An unknown tier
        /// already throws inside RandomPotionInChest, before the switch below is reached.
        /// </summary>
        public (int[], ChestType, int, int) RandomChestReward(Player p, ChestType chestType)
        {
            (int[], ChestType, int, int) reward = (null, chestType, 0, 0);
            reward.Item1 = RandomPotionInChest(p, chestType);
            reward.Item3 = RandomGainCellOnChest(p, reward.Item2);
            switch (chestType)
            {
                case ChestType.Bronze: reward.Item4 = PM.GiveUpBronzeReward(); break;
                case ChestType.Silver: reward.Item4 = PM.GiveUpSilverReward(); break;
                case ChestType.Gold: reward.Item4 = PM.GiveUpGoldReward(); break;
                default: throw new Exception($"RandomChestReward error. unknown chest type");
            }
            return reward;
        }

        // 时间和宝箱类型关联的零件发放（2024501修改为直接给总组装度）
        public int RandomGainCellOnChest(Player p, ChestType type)
        {
            // The cast applies to Elapsed before the division, so this is integer division that
            // truncates to whole minutes. For example, 125.7 seconds gives 125 / 60 = 2.
            int curMin = (int)LevelManager.I.Elapsed / 60;
            
            Dictionary<int, CsvTimeRelatedReward> csvTimeRelatedRewards = CsvManager.Instance.GetCsvTimeRelatedRewards();
            CsvTimeRelatedReward curTimeRelatedReward = null;
            // Ends holding the last entry, in enumeration order, whose minute key is greater than
            // curMin. With keys 5, 10 and 15 enumerated in that order and curMin 7, both 10 and 15
            // match, and the result is 15.
            foreach (var csvTimeRelatedReward in csvTimeRelatedRewards)
            {
                if (curMin < csvTimeRelatedReward.Key)
                {
                    curTimeRelatedReward = csvTimeRelatedReward.Value;
                }
            }

            // Once curMin reaches every key, no row applies and the chest gives 0.
            if (curTimeRelatedReward == null)
            {
                return 0;
            }

            int num;
            switch (type)
            {
                case ChestType.Bronze:
                    // The tier's probability is rolled first. On success, the count is drawn
                    // between that tier's min and max, with max + 1 passed as the upper argument.
                    // On failure, the count is 0.
                    num = p.SRandom.Next10000() < curTimeRelatedReward.bronze_probability
                        ? p.SRandom.Next(curTimeRelatedReward.bronze_min, curTimeRelatedReward.bronze_max + 1)
                        : 0;
                    break;
                case ChestType.Silver:
                    num = p.SRandom.Next10000() < curTimeRelatedReward.silver_probability
                        ? p.SRandom.Next(curTimeRelatedReward.silver_min, curTimeRelatedReward.silver_max + 1)
                        : 0;
                    break;
                case ChestType.Gold:
                    num = p.SRandom.Next10000() < curTimeRelatedReward.gold_probability
                        ? p.SRandom.Next(curTimeRelatedReward.gold_min, curTimeRelatedReward.gold_max + 1)
                        : 0;
                    break;
                default: return 0;
            }
            
            // The raw count, including 0, goes through PM.CalculateAddTechPointNum before it is
            // returned.
            return PM.CalculateAddTechPointNum(num);
        }

        /// <summary>
        /// Without a current player this returns the base 3. With AdditionalSelect 1 it returns 4.
        /// </summary>
        public int GetLevelUpSkillNodeNum {
            get {
                if (Player.GetPlayer() != null)
                {
                    int additionalNum = Player.GetPlayer().AdditionalSelect;
                    return LevelUpSkillNodeNum + additionalNum;
                } 
                return LevelUpSkillNodeNum;
            }
        }
        
        public int GetPurchaseSkillNodeNum {
            get {
                if (Player.GetPlayer() != null)
                {
                    int additionalNum = Player.GetPlayer().AdditionalSelect;
                    return PurchaseSkillNodeNum + additionalNum;
                } 
                return PurchaseSkillNodeNum;
            }
        }
        
        /// <summary>
        /// The drop weight comes from the level row for the player's CurLevelCount and the monster
        /// type, plus the purchased SkillNodeDropIncrease bonus. For example, weight 300 plus bonus
        /// 50 drops when Next10000() is below 350.
        /// </summary>
        public bool CheckSkillNodeDrop(Player player, MonsterType monsterType)
        {
            CsvWeightLevelRelated csvWeightLevelRelated = CsvManager.Instance.GetCsvWeightLevelRelated(player.CurLevelCount);
            int num = csvWeightLevelRelated.DropWeight(monsterType);
            return player.SRandom.Next10000() < num + player.GetPurchasedValue(PurchaseType.SkillNodeDropIncrease);
        }

        /// <summary>
        /// FunMode is checked before DailyChallenge, so a player with both flags gets the FunMode
        /// rules.
        /// </summary>
        public SkillNode[] GetRandomSkillNode(Player p, int num = 1, int rarityUP = 0)
        {
            if (p.FunMode)
            {
                return GetRandomSkillNodeFunMode(p, num, rarityUP);
            }
            if (p.DailyChallenge)
            {
                return GetRandomSkillNodeDailyChallenge(p, num, rarityUP);
            }
            return GetRandomSkillNodeStandard(p, num, rarityUP);
        }

        /// <summary>
        /// Builds an organ-type weight table, adjusts it for the player's held nodes and game type,
        /// and then fills each slot with a type, a rarity and a concrete node. Returns null when
        /// the game type is Unknown.
        /// </summary>
        private SkillNode[] GetRandomSkillNodeStandard(Player p, int num, int rarityUP)
        {
            SkillNode[] arr = new SkillNode[num];
            var dic = new Dictionary<int, float>();
            CsvCharacter curCharacter = CsvManager.Instance.GetCsvCharacter(p.CharacterID);
            
            var dict = CsvManager.Instance.GetCsvWeightSkillOrganDics();
            foreach (var meta in dict)
            {
                var w = meta.Value;
                bool syncNode = w.id != 0;
                bool lvEnough = p.PlayerGameData.Difficulty >= w.min_difficulty;
                // A preferred type skips the min_wave requirement.
                bool wvEnough = p.CurLevelCount >= w.min_wave || curCharacter.PreferNodeTypes.Contains(w.id);
                // Despite its name, a true value excludes the row: rejected types are barred while
                // CurLevelCount is 3 or less.
                bool allow_reject = p.CurLevelCount <= 3 && curCharacter.RejectNodeTypes.Contains(w.id);
                if (syncNode && lvEnough && wvEnough && GameData.GetData().IsOrganUnlocked(w.id) && !allow_reject)
                {
                    // Add throws if two qualifying rows share an organ_type.
                    dic.Add(w.organ_type, (float)w.weight);
                }
            }

            // The keys are copied into an array so that the values in dic can be rewritten while
            // looping.
            int[] organIDs = dic.Keys.ToArray();
            foreach (int organID in organIDs)
            {
                // 降低相关性
                if (!p.AllSkillNodes.Contains(n => n.CsvSkillNode.node_type == organID))
                {
                    dic[organID] *= 1.5f;
                }

                if (!p.AllSkillNodes.Contains(n => n.BackConnectTypes.Contains(organID)))
                {
                    dic[organID] /= 2f;
                }

                switch (p.PlayerGameData.GameType)
                {
                    case GameType.Unknown: return null;
                    case GameType.AbaAba:
                        if (curCharacter.PreferNodeTypes.Contains(organID))
                            dic[organID] *= 2;
                        if (curCharacter.RejectNodeTypes.Contains(organID))
                            dic[organID] /= 2;
                        break;
                    case GameType.Survival:
                        // In Survival mode, the preference flips at wave 10: later waves favour
                        // preferred types, and earlier waves favour rejected ones.
                        if (p.CurLevelCount > 10)
                        {
                            if (curCharacter.PreferNodeTypes.Contains(organID))
                                dic[organID] *= 2;
                            if (curCharacter.RejectNodeTypes.Contains(organID))
                                dic[organID] /= 2;
                        }
                        else
                        {
                            if (curCharacter.PreferNodeTypes.Contains(organID))
                                dic[organID] /= 2;
                            if (curCharacter.RejectNodeTypes.Contains(organID))
                                dic[organID] *= 2;
                        }
                        break;
                    case GameType.Punish:
                        if (curCharacter.PreferNodeTypes.Contains(organID))
                            dic[organID] /= 2;
                        if (curCharacter.RejectNodeTypes.Contains(organID))
                            dic[organID] *= 2;
                        break;
                    default: break;
                }
            }

            Dictionary<int, CsvWeightSkillNode> dic2 = CsvManager.Instance.GetCsvWeightSkillNodes();
            int curWave = p.CurLevelCount;
            for(int i = 0; i < num; ++i)
            {
                // Only for the last slot: if none of the earlier picks is a preferred type,
                // preferred types get ×1.5 for this pick. With num 1 there are no earlier picks,
                // so the boost always applies.
                if (i == num - 1)
                {
                    bool hasPreferNode = false;
                    for (int j = 0; j < arr.Length - 1; j++)
                    {
                        SkillNode v = arr[j];
                        if (curCharacter.PreferNodeTypes.Contains(v.CsvSkillNode.node_type))
                        {
                            hasPreferNode = true;
                            break;
                        }
                    }

                    if (!hasPreferNode)
                    {
                        foreach (int organID in organIDs)
                        {
                            // 增加偏好器官的概率
                            if (curCharacter.PreferNodeTypes.Contains(organID))
                            {
                                dic[organID] *= 1.5f;
                            }
                        }
                    }
                }
                
                // Weights are truncated to int here, so any adjusted weight below 1 (for example
                // 0.75) becomes 0.
                int oid = dic.GetRandomOneWithWeight(kv => (int)kv.Value, p.SRandom).Key;
                SkillNodeRarity sr = CsvManager.Instance.GetCsvWeightLevelRelated(p.CurLevelCount)
                    .GetRandomOneWithRarityUP(p, rarityUP);
                    
                int rarityInc = p.GetPurchasedValue(PurchaseType.SkillNodeRarityIncrease);
                // The purchased SkillNodeRarityIncrease value is rolled to raise the rarity by one
                // tier. The bump applies only below tier 3, so it can never go past 3.
                if (p.SRandom.Next10000() < rarityInc && (int)sr < 3)
                {
                    sr = (SkillNodeRarity)((int)sr + 1);
                }

                // Picks a concrete node row of the chosen type, skipping rows whose min_difficulty
                // is above the player's difficulty. A null result is logged with the type.
                CsvWeightSkillNode csvWeightSkillNode = dic2.GetRandomOneWithWeight(kv =>
                {
                    CsvWeightSkillNode w = kv.Value;
                    bool notType = w.node_type != oid;
                    bool lvEnough = p.PlayerGameData.Difficulty >= w.min_difficulty;
                    return notType || !lvEnough ? 0 : w.weight;
                }, p.SRandom).Value;

                if (csvWeightSkillNode == null)
                {
                    Debug.LogError($"can not find node, type:{oid}");
                }
                
                int nid = csvWeightSkillNode.GetCsvSkillNodeId(sr);
                // The factory receives the player's SRandom and the current wave.
                arr[i] = SingletonObj<SkillNodeFactory>.I.CreateNode<SkillNode>(nid, p.SRandom, curWave);
            }

            // The shuffle moves the boosted last pick out of a fixed last position.
            arr.SwiftRandomSort(p.SRandom);
            return arr;
        }

        /// <summary>
        /// FunMode keeps every unlocked organ that is not in FunModeBannedOrgans, with no
        /// difficulty or wave filter. Preferred types get ×2; otherwise, rejected types get ×0.5.
        /// Its last-slot boost runs only when num is above 1 and adds the base CSV weight again:
        /// base 40 becomes 80 after ×2, then 120.
        /// </summary>
        private SkillNode[] GetRandomSkillNodeFunMode(Player p, int num, int rarityUp)
        {
            SkillNode[] arr = new SkillNode[num];
            var dic = new Dictionary<int, float>();
            CsvCharacter curCharacter = CsvManager.Instance.GetCsvCharacter(p.CharacterID);
            var skillOrgans = CsvManager.Instance.GetCsvWeightSkillOrganDics();
            GameData gameData = GameData.GetData();
            foreach (var item in skillOrgans)
            {
                int organID = item.Key;
                if(!p.FunModeBannedOrgans.Contains(organID) && gameData.IsOrganUnlocked(organID))
                {
                    // Keyed by the table key here, while the standard and daily paths key by
                    // organ_type.
                    dic[organID] = (float)item.Value.weight;
                }
            }

            int[] refKeys = dic.Keys.ToArray();

            foreach(int organID in refKeys)
            {
                if (curCharacter.PreferNodeTypes.Contains(organID))
                {
                    dic[organID] *= 2;
                }
                else if(curCharacter.RejectNodeTypes.Contains(organID))
                {
                    dic[organID] *= 0.5f;
                }
            }

            for (int i = 0; i < num; ++i)
            {
                if(i > 0 && i == num - 1)
                {
                    bool hasPreferedNode = false;
                    for (int index = 0; index < i; index++)
                    {
                        hasPreferedNode = curCharacter.PreferNodeTypes.Contains(arr[index].CsvSkillNode.node_type);
                        if (hasPreferedNode)
                        {
                            break;
                        }
                    }
                    if (!hasPreferedNode)
                    {
                        foreach (int organID in refKeys)
                        {
                            if (curCharacter.PreferNodeTypes.Contains(organID))
                            {
                                dic[organID] += CsvManager.Instance.GetCsvWeightSkillOrgan(organID).weight;
                            }
                        }
                    }
                }

                int oid = dic.GetRandomOneWithWeight(kv => (int)kv.Value, p.SRandom).Key;
                var lvRelated = CsvManager.Instance.GetCsvWeightLevelRelated(p.CurLevelCount);
                var sr = lvRelated.GetRandomOneWithRarityUP(p, rarityUp);
                int rarityInc = p.GetPurchasedValue(PurchaseType.SkillNodeRarityIncrease);
                if (p.SRandom.Next10000() < rarityInc && (int)sr < 3)
                {
                    sr = (SkillNodeRarity)((int)sr + 1);
                }

                // Unlike the standard path, the concrete node is matched by type alone, with no
                // difficulty check.
                var csvWeightSkillNode = CsvManager.Instance.GetCsvWeightSkillNodes().GetRandomOneWithWeight(kv =>
                {
                    var w = kv.Value;
                    return w.node_type != oid ? 0 : w.weight;
                }, p.SRandom).Value;
 
                if (csvWeightSkillNode == null)
                {
                    Debug.LogError($"can not find node, type:{oid}");
                }

                int nid = csvWeightSkillNode.GetCsvSkillNodeId(sr);
                arr[i] = SingletonObj<SkillNodeFactory>.I.CreateNode<SkillNode>(nid, p.SRandom, p.CurLevelCount);
            }
            arr.SwiftRandomSort(p.SRandom);
            return arr;
        }

        /// <summary>
        /// Same rules as GetRandomSkillNodeStandard, except that rows are not filtered by
        /// IsOrganUnlocked, so locked organs can be offered.
        /// </summary>
        private SkillNode[] GetRandomSkillNodeDailyChallenge(Player p, int num, int rarityUP)
        {
            SkillNode[] arr = new SkillNode[num];
            var dic = new Dictionary<int, float>();
            CsvCharacter curCharacter = CsvManager.Instance.GetCsvCharacter(p.CharacterID);
            
            var dict = CsvManager.Instance.GetCsvWeightSkillOrganDics();
            foreach (var meta in dict)
            {
                var w = meta.Value;
                bool syncNode = w.id != 0;
                bool lvEnough = p.PlayerGameData.Difficulty >= w.min_difficulty;
                bool wvEnough = p.CurLevelCount >= w.min_wave || curCharacter.PreferNodeTypes.Contains(w.id);
                bool allow_reject = p.CurLevelCount <= 3 && curCharacter.RejectNodeTypes.Contains(w.id);
                if (syncNode && lvEnough && wvEnough && !allow_reject)
                {
                    dic.Add(w.organ_type, (float)w.weight);
                }
            }

            int[] organIDs = dic.Keys.ToArray();
            foreach (int organID in organIDs)
            {
                // 降低相关性
                if (!p.AllSkillNodes.Contains(n => n.CsvSkillNode.node_type == organID))
                {
                    dic[organID] *= 1.5f;
                }

                if (!p.AllSkillNodes.Contains(n => n.BackConnectTypes.Contains(organID)))
                {
                    dic[organID] /= 2f;
                }

                // Unknown game type returns null. The other cases adjust preferred and rejected
                // types exactly as in the standard path.
                switch (p.PlayerGameData.GameType)
                {
                    case GameType.Unknown: return null;
                    case GameType.AbaAba:
                        if (curCharacter.PreferNodeTypes.Contains(organID))
                            dic[organID] *= 2;
                        if (curCharacter.RejectNodeTypes.Contains(organID))
                            dic[organID] /= 2;
                        break;
                    case GameType.Survival:
                        if (p.CurLevelCount > 10)
                        {
                            if (curCharacter.PreferNodeTypes.Contains(organID))
                                dic[organID] *= 2;
                            if (curCharacter.RejectNodeTypes.Contains(organID))
                                dic[organID] /= 2;
                        }
                        else
                        {
                            if (curCharacter.PreferNodeTypes.Contains(organID))
                                dic[organID] /= 2;
                            if (curCharacter.RejectNodeTypes.Contains(organID))
                                dic[organID] *= 2;
                        }
                        break;
                    case GameType.Punish:
                        if (curCharacter.PreferNodeTypes.Contains(organID))
                            dic[organID] /= 2;
                        if (curCharacter.RejectNodeTypes.Contains(organID))
                            dic[organID] *= 2;
                        break;
                    default: break;
                }
            }

            Dictionary<int, CsvWeightSkillNode> dic2 = CsvManager.Instance.GetCsvWeightSkillNodes();
            int curWave = p.CurLevelCount;
            for(int i = 0; i < num; ++i)
            {
                // The ×1.5 boost for preferred types on the last slot applies only when no earlier
                // pick is a preferred type.
                if (i == num - 1)
                {
                    bool hasPreferNode = false;
                    for (int j = 0; j < arr.Length - 1; j++)
                    {
                        SkillNode v = arr[j];
                        if (curCharacter.PreferNodeTypes.Contains(v.CsvSkillNode.node_type))
                        {
                            hasPreferNode = true;
                            break;
                        }
                    }

                    if (!hasPreferNode)
                    {
                        foreach (int organID in organIDs)
                        {
                            // 增加偏好器官的概率
                            if (curCharacter.PreferNodeTypes.Contains(organID))
                            {
                                dic[organID] *= 1.5f;
                            }
                        }
                    }
                }
                
                // Truncation to int means any weight below 1 cannot be picked.
                int oid = dic.GetRandomOneWithWeight(kv => (int)kv.Value, p.SRandom).Key;
                SkillNodeRarity sr = CsvManager.Instance.GetCsvWeightLevelRelated(p.CurLevelCount)
                    .GetRandomOneWithRarityUP(p, rarityUP);
                    
                int rarityInc = p.GetPurchasedValue(PurchaseType.SkillNodeRarityIncrease);
                if (p.SRandom.Next10000() < rarityInc && (int)sr < 3)
                {
                    sr = (SkillNodeRarity)((int)sr + 1);
                }

                // Rows of another type, or rows above the player's difficulty, weigh 0.
                CsvWeightSkillNode csvWeightSkillNode = dic2.GetRandomOneWithWeight(kv =>
                {
                    CsvWeightSkillNode w = kv.Value;
                    bool notType = w.node_type != oid;
                    bool lvEnough = p.PlayerGameData.Difficulty >= w.min_difficulty;
                    return notType || !lvEnough ? 0 : w.weight;
                }, p.SRandom).Value;

                if (csvWeightSkillNode == null)
                {
                    Debug.LogError($"can not find node, type:{oid}");
                }
                
                int nid = csvWeightSkillNode.GetCsvSkillNodeId(sr);
                arr[i] = SingletonObj<SkillNodeFactory>.I.CreateNode<SkillNode>(nid, p.SRandom, curWave);
            }

            // The final shuffle hides which slot received the last-slot boost.
            arr.SwiftRandomSort(p.SRandom);
            return arr;
        }
    }
}
