/*
 * Player holds the state of one run: skill node lists, the Cell, StoredCell, RemainedCell and
 * TechPoint balances, shop purchase counts, level progress, and endless-mode and daily-challenge
 * data. One current instance is kept in a static field: SetPlayer sets it and GetPlayer reads it.
 * Inventory changes go through methods that update a list and then notify EventHub.
 * SetInitSkillNodes builds the starting node chain. SetTalent and SetDailySkill create character
 * skills through SkillFactory, activate them through SkillManager, and then make every node in
 * AllSkillNodes recompute its abnormal reason. PlayerGameData is a serializable record, and its
 * Sync covers only some of its fields.
 */
using Steamworks;
using Swift;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dradavio {
    // 局外以及局内事件相关
    public class Player : Actor {

        /// <summary>
        /// The current player, shared by the static SetPlayer and GetPlayer.
        /// </summary>
        private static Player I;

        /// <summary>
        /// Only the number of queued entries matters in this class, because TempShell returns Count
        /// and the float values are never read here.
        /// </summary>
        public Queue<float> TempShellQueue = new Queue<float>();
        public Dictionary<string, int> InstabilitySkillDic = new Dictionary<string, int>();
        public List<Reward> Rewards = new List<Reward>();
        // 楼层地图的id，门的id
        public KeyValuePair<Vector2Int, int> EnterDoor = new KeyValuePair<Vector2Int, int>(new Vector2Int(-1, -1), -1);

        public int CharacterID ;
        public int Shell ;
        public bool SummaryPhase ;
        public int Exp;
        public bool Cleared ;

        public int TempShell => TempShellQueue.Count;
        /// <summary>
        /// The sum is recomputed on every read and is 0 when the dictionary is empty.
        /// </summary>
        public int InstabilityShell => InstabilitySkillDic.Values.Sum();

        public List<Potion> Potions = new List<Potion>();

        public int TechPoint ;

        public float Survived ;

        public Dictionary<CsvSkill, Dictionary<int, float>> SkillPotionCacheDic = new Dictionary<CsvSkill, Dictionary<int, float>>();
        public SRandom SRandom = new SRandom();
        public PlayerGameData PlayerGameData = new PlayerGameData();
        public SRandom BattleSRandom = new SRandom();

        /// <summary>
        /// The node is added before the notification, so listeners already find it in the list.
        /// List.Add accepts duplicates.
        /// </summary>
        public void GetSkillNodeInventory(SkillNode node) {
            SkillNodeInventory.Add(node);
            SingletonObj<EventHub>.I.NotifyOnGetSkillNodeInventory(node);
        }

        /// <summary>
        /// List.Remove drops only the first match, and the notification is sent even if the node
        /// was not in the list.
        /// </summary>
        public void RemoveSkillNodeInventory(SkillNode node) {
            SkillNodeInventory.Remove(node);
            SingletonObj<EventHub>.I.NotifyOnRemoveSkillNodeInventory(node);
        }

        public void GetSkillNodeComponentInventory(SkillNode node) {
            SkillNodeComponentInventory.Add(node);
            SingletonObj<EventHub>.I.NotifyOnGetSkillNodeComponentInventory(node);
        }

        public void RemoveSkillNodeComponentInventory(SkillNode node) {
            SkillNodeComponentInventory.Remove(node);
            SingletonObj<EventHub>.I.NotifyOnRemoveSkillNodeComponentInventory(node);
        }

        // 脑核列表
        public List<BrainNode> Brains = new List<BrainNode>();

        // 全部的
        public List<SkillNode> AllSkillNodes = new List<SkillNode>();

        // 持有但未装配的技能节点
        public List<SkillNode> SkillNodeInventory = new List<SkillNode>();

        // 零件技能节点
        public List<SkillNode> SkillNodeComponentInventory = new List<SkillNode>();

        // 本关已经搜刮的Item
        // 本关已经被搜刮的
        public List<SkillNode> LevelLooted = new List<SkillNode>();

        // 本关待搜刮的
        public List<SkillNode> LevelRemained = new List<SkillNode>();

        // 改造1变2
        public List<SkillNode> ReMouldSkillNodeCacheAdd = new List<SkillNode>();
        /// <summary>
        /// AddReMouldSkillNode and RemoveRemouldSkillNode keep a node in at most one of these two
        /// caches, moving it from one to the other.
        /// </summary>
        public List<SkillNode> ReMouldSkillNodeCacheRemove = new List<SkillNode>();

        public int DoorKey;

        public int BombCount;

        public int Energy ;

        public int Decoder ;

        // 结算门
        public KeyValuePair<Vector2Int, int> ExitDoor = new KeyValuePair<Vector2Int, int>();

        public int MapSRand;

        public int PotionCount ;

        // 单局是否处于死神之戒状态
        public bool DeathRingEffecting ;

        public int LevelUpSkillNodeSelectChance ;
        public int PassLevelSkillNodeSelectChance ;

        public bool NewComponentTip ;

        // 角色拥有的潜能技能
        public List<CharacterSkill> CharacterTalentSkills = new List<CharacterSkill>();
        // 角色潜能编号
        private int[] talentSkills;

        /// <summary>
        /// Creates the first brain and links each node of the character's plan to the previous one,
        /// giving a chain that starts at the brain. Only the linked nodes go into AllSkillNodes,
        /// not the brain. Calls append to Brains without clearing it, and parent always starts at
        /// Brains[0].
        /// </summary>
        public void SetInitSkillNodes() {
            Brains.Add(SingletonObj<SkillNodeFactory>.I.CreateNode<BrainNode>(1, SRandom, 1));
            CsvCharacter csvCharacter = CsvManager.Instance.GetCsvCharacter(CharacterID);
            CsvInitSkillNodePlan plan = CsvManager.Instance.GetInitSkillNodePlan(csvCharacter.init_node_plan_id);
            SkillNode parent = Brains[0];
            foreach (int nodeId in plan.GetLinkNodes) {
                SkillNode node = SingletonObj<SkillNodeFactory>.I.CreateNode<SkillNode>(nodeId, SRandom, 1);
                SingletonObj<SkillNodeManager>.I.ConnectBySystem(parent, node, 0);
                parent = node;
                AllSkillNodes.Add(node);
                // Each created node's basic id is recorded through GameData's DiscoverNode.
                GameData.GetData().DiscoverNode(node.CsvSkillNode.basic_id);
            }
        }

        /// <summary>
        /// Any existing talent skill makes the call return at once, so repeated calls add nothing.
        /// A character with null TalentSkills returns before NodeCapacityLimit is added and before
        /// abnormal reasons are refreshed.
        /// </summary>
        public void SetTalent() {
            if (CharacterTalentSkills.Count != 0) {
                Debug.Log($"exist CharacterTalentSkills at player,count = {CharacterTalentSkills.Count}");
                return;
            }

            CsvCharacter csvCharacter = CsvManager.Instance.GetCsvCharacter(CharacterID);
            talentSkills = csvCharacter.TalentSkills;
            if (talentSkills == null) {
                return;
            }

            for (int i = 0; i < talentSkills.Length; i++) {
                int skillId = talentSkills[i];
                CsvCharacterSkill csvCharacterSkill = CsvManager.Instance.GetCsvCharacterSkill(skillId);
                string funcName = csvCharacterSkill.func_name;
                // A created skill that is not a CharacterSkill casts to null and is skipped.
                var skill = SingletonObj<SkillFactory>.I.CreateMapFuncSkill(funcName, this) as CharacterSkill;
                if (skill != null) {
                    skill.SetCsvCharacterTalent(csvCharacterSkill);
                    CharacterTalentSkills.Add(skill);
                    SingletonObj<SkillManager>.I.ActiveTalentSkill(skill);
                }
            }

            // NodeCapacityLimit is appended after the character's own talents and activated the
            // same way.
            var capacityLimit = SingletonObj<SkillFactory>.I.CreateMapFuncSkill("NodeCapacityLimit", this) as NodeCapacityLimit;
            CharacterTalentSkills.Add(capacityLimit);
            SingletonObj<SkillManager>.I.ActiveTalentSkill(capacityLimit);
            // Runs after all activations, so each node's abnormal reason reflects the newly active
            // skills.
            RefreshAbnormal();
        }

        private void RefreshAbnormal() {
            foreach (SkillNode node in AllSkillNodes) {
                node.CalAbnormalReason();
            }
        }

        /// <summary>
        /// Returns early if the node is already in the add cache. Otherwise it is taken out of the
        /// remove cache first, so a node marked for removal moves to the add cache.
        /// </summary>
        public void AddReMouldSkillNode(SkillNode node) {
            if (ReMouldSkillNodeCacheAdd.Contains(node)) {
                return;
            }
            ReMouldSkillNodeCacheRemove.Remove(node);
            ReMouldSkillNodeCacheAdd.Add(node);
        }

        public void RemoveRemouldSkillNode(SkillNode node) {
            if (ReMouldSkillNodeCacheRemove.Contains(node)) {
                return;
            }
            ReMouldSkillNodeCacheRemove.Add(node);
            ReMouldSkillNodeCacheAdd.Remove(node);
        }

        public int Cell ;

        public int StoredCell ;

        public int RemainedCell ;

        /// <summary>
        /// Sums a value for each node still to be looted: Medium counts 50, Low counts 30, and any
        /// other rarity counts 70. For example, one Low, one Medium and one other node give 150.
        /// </summary>
        public int GetRemainedTransCell() {
            int num = 0;
            foreach (SkillNode node in LevelRemained) {
                SkillNodeRarity quality = node.CsvSkillNode.quality;
                num += (quality == SkillNodeRarity.Medium) ? (50) : ((quality == SkillNodeRarity.Low) ? (30) : (70));
            }
            return num;
        }

        public void AddCell(int num) {
            // Both the added amount and the new total are passed through MU.SetMax with 99999999.
            Cell += MU.SetMax(num, 99999999);
            Cell = MU.SetMax(Cell, 99999999);
        }

        public void CostCell(int num) {
            // No check is made here, so Cell goes negative if num exceeds it. The other Cost and
            // Loot methods behave the same way.
            Cell -= num;
        }

        public void AddRemainedCell(int num) {
            RemainedCell += num;
        }

        public void LootCell(int num) {
            RemainedCell -= num;
        }

        public void AddStoredCell(int num) {
            StoredCell += num;
        }

        public void CostStoredCell(int num) {
            StoredCell -= num;
        }

        public int CurLevelID ;
        public int CurLevelCount ;

        /// <summary>
        /// Stays -1 until EnterEndlessLevel sets it.
        /// </summary>
        public int CurEndlessLevelID = -1;

        public Dictionary<int, int> PurchasedData = new Dictionary<int, int>();
        
        /// <summary>
        /// A missing id is first set to 0, so the first purchase records 1.
        /// </summary>
        public void PurchaseInShop(int id) {
            if (!PurchasedData.ContainsKey(id)) {
                PurchasedData[id] = 0;
            }
            PurchasedData[id] += 1;
        }

        public int GetPurchasedCount(int id) {
            if (PurchasedData.TryGetValue(id, out int count)) {
                return count;
            }

            return 0;
        }

        /// <summary>
        /// Returns the value of the first purchased entry whose type matches, in dictionary order.
        /// Other ids with the same type are not added, and the result is 0 when none match.
        /// </summary>
        public int GetPurchasedValue(PurchaseType type) {
            foreach (KeyValuePair<int, int> pair in PurchasedData) {
                CsvBattlePurchase csv = CsvManager.Instance.GetCsvBattlePurchase(pair.Key);
                if (csv.PurchaseType == type) {
                    return csv.ValueOnCount(pair.Value);
                }
            }

            return 0;
        }


        #region 节点容量

        /// <summary>
        /// Adds the character's node_limit, the purchased bonus, and a slot amount that EventHub
        /// listeners adjust by ref, then floors the total at 0. For example, 6 + 2 - 10 gives -2,
        /// which becomes 0.
        /// </summary>
        public int GetBrainNodeLimit(BrainNode brain) {
            int limit = CsvManager.Instance.GetCsvCharacter(CharacterID).node_limit;
            int slot = 0;
            SingletonObj<EventHub>.I.NotifyOnDlgBrainCapacityChange(brain, ref slot);
            return Mathf.Max(limit + GetPurchasedValue(PurchaseType.BrainNodeIncrease) + slot, 0);
        }

        #endregion

        #region 局内流程

        public CsvLevel CurCsvLevel { get; private set; }
        /// <summary>
        /// While the current level is not finished, it is not counted. With CurLevelCount 3, this
        /// gives 2 during play and 3 after a win. A loss leaves CurLevelFinished false, so the
        /// count stays at 2.
        /// </summary>
        public int CurFinishedLevelCount {
            get {
                if (!CurLevelFinished) {
                    return CurLevelCount - 1;
                }

                return CurLevelCount;
            }
        }
        /// <summary>
        /// Passing newLevel as false re-enters a level without advancing CurLevelCount.
        /// </summary>
        public void EnterLevel(CsvLevel csv, bool newLevel) {
            CurCsvLevel = csv;
            CurLevelID = csv.tid;
            CurLevelFinished = false;
            if (newLevel) {
                CurLevelCount++;
            }
        }

        public bool CurLevelFinished ;

        public bool EndlessMode ;

        public Swift.SRandom EndlessLevelSrand;

        /// <summary>
        /// Leaves CurLevelID unchanged and sets CurEndlessLevelID instead. EndlessLevelSrand must
        /// already exist. Each entry draws its next value to seed a fresh EndlessEnemySrand, so the
        /// enemy seeds follow the level stream in order.
        /// </summary>
        public void EnterEndlessLevel(CsvLevel csv, bool newLevel) {
            EndlessMode = true ;

            CurEndlessLevelID = csv.relatedEndlessLevel.id;
            CurLevelFinished = false;
            EndlessEnemySrand = new SRandom(EndlessLevelSrand.Next());
            CurCsvLevel = csv;
            if (newLevel) {
                CurLevelCount++;
            }
        }

        /// <summary>
        /// In endless mode the enemy random is set to null, so it is unusable until the next
        /// EnterEndlessLevel creates it again.
        /// </summary>
        public void FinishLevel(bool win) {
            CurLevelFinished = win;

            if (EndlessMode) {
                EndlessEnemySrand = null;
            }
        }

        public int CurLevelRollCount ;

        /// <summary>
        /// The enum values are compared as ints. Below YeGuangBai the extra cost is 0. Otherwise
        /// CurLevelRollCount is passed through MU.SetMax with 4 and then multiplied by 10.
        /// </summary>
        public int GetCurLevelDifficutyRollCostAdd() {
            if ((int)PlayerGameData.Difficulty < (int)Difficulty.YeGuangBai) {
                return 0;
            } else {
                return MU.SetMax(CurLevelRollCount, 4) * 10;
            }
        }

        #endregion

        #region 无尽

        public SRandom EndlessEnemySrand ;
        public const int EndlessBasicLevelCount = 15 ;  //无限模式距离boss层的间隔
        public const int EndlessBossLevelPeriod = 5 ;   //无限模式boss的间隔

        #endregion

        #region 幸存者

        public bool FunMode = false;
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public List<int> FunModeBannedOrgans;

        #endregion

        #region 每日挑战

        public bool DailyChallenge = false;
        /// <summary>
        /// SetDailySkill reads Buff and Debuff from this, so it must be set whenever DailyChallenge
        /// is true.
        /// </summary>
        public DailyChallengeContent DailyChallengeContent;
        public SRandom DailySrand = new SRandom();

        public List<CharacterSkill> DailySkills = new List<CharacterSkill>();
        /// <summary>
        /// Creates and activates the Buff skill, then the Debuff skill, skipping any that is not a
        /// CharacterSkill. Unlike SetTalent, it does not check for existing DailySkills, so each
        /// call appends both again.
        /// </summary>
        public void SetDailySkill() {
            if (!DailyChallenge) {
                return;
            }

            List<int> skillIds = new List<int>();
            skillIds.Add(DailyChallengeContent.Buff);
            skillIds.Add(DailyChallengeContent.Debuff);
            foreach (var skillId in skillIds) {
                CsvCharacterSkill csvCharacterSkill = CsvManager.Instance.GetCsvCharacterSkill(skillId);
                string funcName = csvCharacterSkill.func_name;
                var skill = SingletonObj<SkillFactory>.I.CreateMapFuncSkill(funcName, this) as CharacterSkill;
                if (skill != null) {
                    skill.SetCsvCharacterTalent(csvCharacterSkill);
                    DailySkills.Add(skill);
                    SingletonObj<SkillManager>.I.ActiveDailyCharacterSkill(skill);
                }
            }
            RefreshAbnormal();
        }

        /// <summary>
        /// Gives 5 points for each finished level, for example 3 levels give 15. Then adds Level -
        /// 1, passed through MU.SetMin with 0, times 2.
        /// </summary>
        public int CalculateDailyChallengeScore() {
            int score = 0;
            score += CurFinishedLevelCount * 5;

            score += MU.SetMin(Level - 1, 0) * 2;

            if (Cleared) {
                // Elapsed seconds are divided by 60 and rounded up, so 1201 seconds count as 21
                // minutes.
                int minute = (int)Math.Ceiling(PlayerGameData.GameElapsed / 60);
                if (minute <= 20) {
                    score += 500;
                } else {
                    // Each minute past 20 removes 10 points, so 25 minutes give 450. The result is
                    // passed through MU.SetMin with 0.
                    int lostedScore = MU.SetMin(500 - (minute - 20) * 10, 0);
                    score += lostedScore;
                }
            }

            if (Cleared) {
                int totalChildNodeCap = 0;
                foreach (var brain in Brains) {
                    totalChildNodeCap += brain.ChildNodeCapacity(false);
                }
                // A cleared run whose brains together have a child node capacity below 36 adds 10
                // per missing slot. For example, a total of 30 adds 60.
                if (totalChildNodeCap < 36) {
                    int lostedScore = (36 - totalChildNodeCap) * 10;
                    score += lostedScore;
                }
            }

            return score;
        }
        #endregion

        public bool GodMode;
        public bool DamageInfinity;
        public bool Damage1;
        public bool CloseNodePortRandom;

        public void AddTechPoint(int num) {
            TechPoint += num;
        }

        public void CostTechPoint(int num) {
            TechPoint -= num;
        }

        /// <summary>
        /// Setting null strips all skills from the previous player through ActorManager. Setting a
        /// new player does not clear the old player's skills, but it empties the new player's
        /// potion cache.
        /// </summary>
        public static void SetPlayer(Player p) {

            if (p == null && I != null) {
                SingletonObj<ActorManager>.I.ClearAllSkills(I);
            }

            I = p;

            if (p != null) {
                p.SkillPotionCacheDic.Clear();
            }
        }
        public static Player GetPlayer() {
            return I;
        }
        protected override void Sync() {
            base.Sync();

            BeginSync();

            EndSync();
        }

        /// <summary>
        /// The parameterless constructor makes a skill reward. The chest constructor makes a potion
        /// reward with that chest type.
        /// </summary>
        public class Reward {
            public ItemType Type; // 0 技能块 1 药水
            public ChestType ChestType; // 药水宝箱类型

            public Reward() {
                Type = ItemType.Skill;
            }

            public Reward(ChestType chest) {
                Type = ItemType.Potion;
                ChestType = chest;
            }
        }
    }

    /// <summary>
    /// Sync writes GameType, Difficulty, Achievements, BattleDebuffSeed and GameElapsed in that
    /// order. The Ryuu fields are not included in it.
    /// </summary>
    public class PlayerGameData : SerializableData {

        public GameType GameType ; // 0 模式 1 无限 2 剧情
        public Difficulty Difficulty ; // 难度
        public int AssignedRyuu ; // 构造体刻印
        public int[] AssignedRyuus ; // 构造体刻印
        public int MainRyuu ;
        public int[] BackUpRyuu ; // 备份的刻印属性
        public int CheatRyuu ; // 作弊的刻印属性
        public int RealRyuu ; // 实际计算得到的刻印属性
        public List<int> Achievements = new List<int>() ; // 成就
                                 
        public int BattleDebuffSeed ; // 对战的随机种子
        public double GameElapsed ; // 玩法流程用时

        protected override void Sync() {
            BeginSync();
            SyncEnum(ref GameType);
            SyncEnum(ref Difficulty);
            SyncListInt(ref Achievements);
            SyncInt(ref BattleDebuffSeed);
            SyncDouble(ref GameElapsed);
            EndSync();
        }
                                 
        public PlayerGameData() { }
    }

}
