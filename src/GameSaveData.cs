/*
 * Captures an in-progress run as a serializable snapshot and rebuilds a Player from it.
 * RecordPlayer copies the player's fields, random generators and skill-node trees into a new
 * static instance. RecoverToPlayer creates a fresh actor, writes the snapshot back, and rebuilds
 * the node trees in two passes so every node exists before any connection is made. Skill trees are
 * flattened into SkillNodeSaveData objects that hold their children by slot index. Sync defines
 * the binary layout for both reading and writing, guarded by a version string, and ContinueValid
 * decides whether the stored snapshot can be resumed.
 */
using System;
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// One node of a saved skill tree; Children mirrors the slot layout of the live node, with null
    /// for empty slots.
    /// </summary>
    public class SkillNodeSaveData : SerializableData
    {
        public int ID;
        public int Seed;
        public SkillNodeSaveData[] Children;
        public int LevelCount = -1;
        public int Hash;
        public int damage_sum;


        protected override void Sync()
        {
            // Reading and writing share this method, so the field order here is the file layout:
            // reordering or inserting fields breaks existing save files. Children are serialized
            // recursively through SyncArrayObj.
            BeginSync();
            SyncInt(ref ID);
            SyncInt(ref Seed);
            this.SyncArrayObj(ref Children);
            SyncInt(ref Hash);
            SyncInt(ref LevelCount);
            SyncInt(ref damage_sum);
            EndSync();
        }

        /// <summary>
        /// Copies only the ID, seed and level count; Children, Hash and damage_sum keep their
        /// defaults.
        /// </summary>
        public static SkillNodeSaveData CreateReserveByNode(SkillNode node)
        {
            return new SkillNodeSaveData()
            {
                ID = node.ID,
                Seed = node.RandomSeed,
                LevelCount = node.LevelCount,
            };
        }

        public static SkillNodeSaveData CreateFromHead(SkillNode head)
        {
            // Two passes over the same tree: the first makes one save object per live node, keyed
            // by that node, and the second wires the children, so every child lookup in dic
            // succeeds regardless of visit order. The head must be among the visited nodes, since
            // its entry is returned at the end.
            var dic = new Dictionary<SkillNode, SkillNodeSaveData>();
            head.ForeachNodeFromParent(node =>
            {
                var data = new SkillNodeSaveData()
                {
                    ID = node.ID,
                    Seed = node.RandomSeed,
                    LevelCount = node.LevelCount,
                    Hash = node.GetHashCode(),
                    damage_sum = node.LastWaveDamageSum
                };
                dic[node] = data;
            }, true);
            head.ForeachNodeFromParent(node =>
            {
                SkillNodeSaveData data = dic[node];
                // The array has MaxChildNodeCount slots and slots whose child reports IsEmpty stay
                // null, so indexes match the live node and RecoverFromHeadNodeData can reconnect
                // by index.
                data.Children = new SkillNodeSaveData[node.MaxChildNodeCount];
                var list = node.GetChildNode;
                for (int i = 0; i < node.MaxChildNodeCount; i++)
                {
                    var c = list[i];
                    if (c.IsEmpty()) continue;
                    data.Children[i] = dic[c];
                }
            }, true);
            return dic[head];
        }

        /// <summary>
        /// Visits this node when includeSelf is true, then its direct children, then recurses into
        /// each child with includeSelf false so no node is reported twice. For a head A with
        /// children B and C, where B has child D, the order is A, B, C, D.
        /// </summary>
        public void Foreach(Action<SkillNodeSaveData> cb, bool includeSelf = true)
        {
            if (includeSelf)
                cb(this);
            foreach (var child in Children)
            {
                if (child != null)
                    cb(child);
            }

            foreach (var child in Children)
            {
                child?.Foreach(cb, false);
            }
        }


        public override string ToString()
        {
            return $"ID:{ID} Seed:{Seed} LC:{LevelCount} Hash:{Hash}";
        }
    }

    public class GameSaveData : SerializableData
    {
        /// <summary>
        /// The single current snapshot behind the static accessors; GameSaveManager.Clear sets it
        /// back to null.
        /// </summary>
        private static GameSaveData instance;
        /// <summary>
        /// Written first by Sync and compared on read; a mismatch makes deserialization throw.
        /// </summary>
        private const string Version = "Akali";
        public string BuildVersion = GameVersion.BuildVer;
        public int CharacterID;
        public float X;
        public float Y;
        public PlayerGameData PlayerGameData;
        public int Cell;
        public int StoredCell;
        public int Exp;
        public int Lv = 1;
        public bool CurLevelFinished = false;
        public int LevelUpSkillNodeSelectChance = 0;
        public int PassLevelSkillNodeSelectChance = 0;
        public Dictionary<int, int> PurchasedData = new Dictionary<int, int>();
        public SRandom Srand = null;
        public SRandom BattleSrand = null;
        public int LevelCount;
        public int LevelID;
        public bool EndlessMode = false;
        public int CurEndlessLevelID = -1;
        public SRandom EndlessLevelSrand = null;
        public List<SkillNodeSaveData> AllNodeDatas = new List<SkillNodeSaveData>();
        public List<SkillNodeSaveData> BrainDatas = new List<SkillNodeSaveData>();
        public List<SkillNodeSaveData> NodeInventoryDatas = new List<SkillNodeSaveData>();
        public List<SkillNodeSaveData> NodeComponentInventoryDatas = new List<SkillNodeSaveData>();
        public bool SummaryPhase;
        public bool FunMode;
        public List<int> FunModeBannedOrgans;
        public bool DailyChanllenge;
        public DailyChallengeContent DailyChallengeContent;
        public bool NewComponentTip = false;
        public bool Cleared;

        public GameSaveData()
        {
        }

        public static void SetData(GameSaveData data)
        {
            instance = data;
        }

        public static GameSaveData GetData()
        {
            return instance;
        }

        public static void RecordPlayer(Player p)
        {
            // A fresh object is built each time, so the node lists start empty and the previous
            // snapshot is replaced rather than appended to.
            instance = new GameSaveData().Record(p);
        }

        GameSaveData Record(Player p)
        {
            Debug.Log("recording player data");
            // Adds the value from TimerUtils.Take to the live elapsed time before PlayerGameData
            // is cloned below, so the snapshot carries the updated total.
            p.PlayerGameData.GameElapsed += TimerUtils.Take(p);
            CharacterID = p.CharacterID;
            X = p.x;
            Y = p.y;
            PlayerGameData = p.PlayerGameData.Clone();
            Cell = p.Cell;
            Exp = p.Exp;
            Lv = p.Level;
            StoredCell = p.StoredCell;
            CurLevelFinished = p.CurLevelFinished;
            PassLevelSkillNodeSelectChance = p.PassLevelSkillNodeSelectChance;
            LevelUpSkillNodeSelectChance = p.LevelUpSkillNodeSelectChance;
            PurchasedData = FC.Copy(p.PurchasedData);
            Srand = p.SRandom.Clone();
            BattleSrand = p.BattleSRandom.Clone();
            LevelID = p.CurLevelID;
            LevelCount = p.CurLevelCount;
            EndlessMode = p.EndlessMode;
            CurEndlessLevelID = p.CurEndlessLevelID;
            // The endless generator is only taken in endless mode; otherwise it stays null and
            // Recover likewise skips it.
            if (p.EndlessMode)
            {
                EndlessLevelSrand = p.EndlessLevelSrand.Clone();
            }

            SummaryPhase = p.SummaryPhase;
            FunMode = p.FunMode;
            // Banned organs and daily content are only taken when their mode is on; otherwise they
            // keep their defaults.
            if (p.FunMode)
            {
                FunModeBannedOrgans = p.FunModeBannedOrgans;
            }

            DailyChanllenge = p.DailyChallenge;
            if (p.DailyChallenge)
            {
                DailyChallengeContent = p.DailyChallengeContent;
            }

            // Each entry of the four player collections is saved as a whole tree from that node
            // down.
            foreach (var node in p.AllSkillNodes)
            {
                AllNodeDatas.Add(SkillNodeSaveData.CreateFromHead(node));
            }

            foreach (var node in p.Brains)
            {
                BrainDatas.Add(SkillNodeSaveData.CreateFromHead(node));
            }

            foreach (var node in p.SkillNodeInventory)
            {
                NodeInventoryDatas.Add(SkillNodeSaveData.CreateFromHead(node));
            }

            foreach (var node in p.SkillNodeComponentInventory)
            {
                NodeComponentInventoryDatas.Add(SkillNodeSaveData.CreateFromHead(node));
            }

            NewComponentTip = p.NewComponentTip;
            Cleared = p.Cleared;
            return this;
        }

        public static Player RecoverToPlayer()
        {
            return instance.Recover();
        }

        Player Recover()
        {
            int actorId = CsvManager.Instance.GetCsvCharacter(CharacterID).actorid;
            // Creates the player actor at the fixed coordinates given here.
            var p = SingletonObj<ActorFactory>.I.CreateActor(actorId, 1048576f * 2048f, 1048576f * 2048f) as Player;
            // Registered as the current player before its fields are filled in.
            Player.SetPlayer(p);
            p.CharacterID = CharacterID;
            p.PlayerGameData = PlayerGameData.Clone();
            p.Cell = Cell;
            p.StoredCell = StoredCell;
            p.Level = Lv;
            p.Exp = Exp;

            p.PassLevelSkillNodeSelectChance = PassLevelSkillNodeSelectChance;
            p.LevelUpSkillNodeSelectChance = LevelUpSkillNodeSelectChance;
            p.PurchasedData = FC.Copy(PurchasedData);
            // Clone is called on both generators without a null check, so a snapshot must carry
            // them.
            p.SRandom = Srand.Clone();
            p.BattleSRandom = BattleSrand.Clone();
            p.CurLevelID = LevelID;
            p.CurLevelCount = LevelCount;
            p.CurLevelFinished = CurLevelFinished;
            p.EndlessMode = EndlessMode;
            p.CurEndlessLevelID = CurEndlessLevelID;
            if (p.EndlessMode)
            {
                p.EndlessLevelSrand = EndlessLevelSrand.Clone();
            }

            p.SummaryPhase = SummaryPhase;
            p.FunMode = FunMode;
            if (p.FunMode)
            {
                p.FunModeBannedOrgans = FunModeBannedOrgans;
            }

            p.DailyChallenge = DailyChanllenge;
            p.DailyChallengeContent = DailyChallengeContent;

            // Purchases, talents and the daily skill are applied once the scalar fields, including
            // PurchasedData, are in place and before any skill node is rebuilt.
            PlayerManager.I.RecoverPurchase(p, p.PurchasedData);
            p.SetTalent();
            p.SetDailySkill();

            // One map from saved object to rebuilt node, shared across all the head lists.
            var dic = new Dictionary<SkillNodeSaveData, SkillNode>();
            foreach (var data in BrainDatas)
            {
                RecoverFromHeadNodeData(p, data, dic);
            }

            // Inventory heads are rebuilt like brains and then added to their inventory;
            // RecoverSingleNode has already put every non-brain node, inventory nodes included,
            // into AllSkillNodes.
            foreach (var data in NodeInventoryDatas)
            {
                RecoverFromHeadNodeData(p, data, dic);
                p.SkillNodeInventory.Add(dic[data]);
            }

            foreach (var data in NodeComponentInventoryDatas)
            {
                RecoverFromHeadNodeData(p, data, dic);
                p.SkillNodeComponentInventory.Add(dic[data]);
            }

            p.NewComponentTip = NewComponentTip;
            p.Cleared = Cleared;
            return p;
        }

        /// <summary>
        /// The first pass creates a node for every saved object in the tree, and the second
        /// connects each parent to its children at the saved slot index, so a connection never
        /// refers to a node not yet created. Every visited object needs a non-null Children array,
        /// since both Foreach and the loop iterate it directly.
        /// </summary>
        void RecoverFromHeadNodeData(Player p, SkillNodeSaveData head, Dictionary<SkillNodeSaveData, SkillNode> dic)
        {
            head.Foreach(data =>
            {
                var n = RecoverSingleNode(p, data);
                dic[data] = n;
            });
            head.Foreach(data =>
            {
                var p = dic[data];
                for (var index = 0; index < data.Children.Length; index++)
                {
                    var childData = data.Children[index];
                    if (childData == null) continue;
                    var c = dic[childData];
                    SingletonObj<SkillNodeManager>.I.ConnectBySystem(p, c, index);
                }
            });
        }

        SkillNode RecoverSingleNode(Player p, SkillNodeSaveData data)
        {
            var node = SingletonObj<SkillNodeFactory>.I.CreateNode(data.ID, data.Seed, data.LevelCount);
            node.LastWaveDamageSum = data.damage_sum;
            // Brain nodes go to Brains and every other node to AllSkillNodes, so AllSkillNodes is
            // rebuilt here from the trees.
            if (node is BrainNode brain)
            {
                p.Brains.Add(brain);
            }
            else
            {
                p.AllSkillNodes.Add(node);
            }

            return node;
        }

        protected override void Sync()
        {
            BeginSync();
            if (IsWrite)
            {
                // The version string comes first; on read, a different string aborts with an
                // exception before any field is read, and GameSaveManager.Load catches and logs
                // it.
                W.Write(Version);
            }
            else
            {
                if (R.ReadString() != Version)
                    throw new Exception("Save data not compatible");
            }

            SyncInt(ref CharacterID);
            SyncFloat(ref X);
            SyncFloat(ref Y);
            this.SyncObj(ref PlayerGameData);
            SyncInt(ref Cell);
            SyncInt(ref StoredCell);
            SyncDictII(ref PurchasedData);
            this.SyncObj(ref Srand);
            this.SyncObj(ref BattleSrand);
            SyncInt(ref LevelID);
            SyncInt(ref LevelCount);
            this.SyncListObj(ref BrainDatas);
            this.SyncListObj(ref NodeInventoryDatas);
            this.SyncListObj(ref NodeComponentInventoryDatas);
            SyncBool(ref CurLevelFinished);
            SyncInt(ref PassLevelSkillNodeSelectChance);
            SyncInt(ref LevelUpSkillNodeSelectChance);
            this.SyncListObj(ref AllNodeDatas);
            SyncInt(ref Exp);
            SyncInt(ref Lv);
            SyncString(ref BuildVersion);
            SyncBool(ref EndlessMode);
            SyncInt(ref CurEndlessLevelID);
            this.SyncObj(ref EndlessLevelSrand);
            SyncBool(ref SummaryPhase);
            SyncBool(ref FunMode);
            SyncListInt(ref FunModeBannedOrgans);
            SyncBool(ref DailyChanllenge);
            this.SyncObj(ref DailyChallengeContent);
            SyncBool(ref NewComponentTip);
            SyncBool(ref Cleared);
            EndSync();
        }

        /// <summary>
        /// A save counts as continuable unless the current level is finished and the level table
        /// gives next_level 0; endless runs and a run saved at its summary skip that check.
        /// </summary>
        public static bool ContinueValid()
        {
            var p = GetData();
            bool v = p != null;
            if (v && !p.EndlessMode && !p.SummaryPhase)
            {
                var finished = p.CurLevelFinished;
                var lvID = p.LevelID;
                var csv = CsvManager.Instance.GetCsvLevel(lvID);
                if (finished && csv.next_level == 0)
                {
                    v = false;
                }
            }

            return v;
        }
    }
}
