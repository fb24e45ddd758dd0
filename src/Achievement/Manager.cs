/*
 * Loads, tracks, saves and reports achievements. AchievementData holds each achievement keyed by
 * CSV id, plus the stat counters, and serializes both as counted key/value sequences.
 * AchievementManager hooks game events on the EventHub, loads or rebuilds the save file, and
 * routes each event through Check. Check evaluates only unfinished achievements that listen to
 * that check point; a true result finishes the achievement, notifies the hub and sets it on Steam.
 * Stat changes take the same path through CheckOnSataUpdate, and Steam writes are retried on each
 * persistent update until StoreStats succeeds.
 */
using Steamworks;
using Swift;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement {
    public class AchievementData : SerializableData {
        public Dictionary<int, Achievement> Achievements = new Dictionary<int, Achievement>();
        public Dictionary<DataStatType, DataStat> Stats = new Dictionary<DataStatType, DataStat>();

        public AchievementData() {
        }

        public AchievementData Init() {
            foreach (var achievement in CsvManager.Instance.GetCsvAchievements()) {
                Achievements.Add(achievement.Value.id, AchievementManager.CreateAchievement(achievement.Value));
            }
            return this;
        }

        protected override void Sync() {
            BeginSync();

            if (IsWrite) {
                // The count goes first so the reader knows how many id/achievement pairs follow.
                // The read branch must mirror this order exactly.
                W.Write(Achievements.Count);
                foreach (var item in Achievements) {
                    W.Write(item.Key);
                    item.Value.Serialize(W);
                }
            }
            else {
                var count = R.ReadInt();
                for (int i = 0; i < count; i++) {
                    var key = R.ReadInt();
                    // Each entry is rebuilt from its CSV row before its data is read, so the
                    // current CSV script name picks the class. An entry whose row or class is gone
                    // has its frame skipped, and the rest of the save still loads.
                    var csv = CsvManager.Instance.GetCsvAchievement(key);
                    var achievenment = csv == null ? null : AchievementManager.CreateAchievement(csv);
                    if (achievenment == null) {
                        R.BeginFrame();
                        R.EndFrame();
                        continue;
                    }
                    achievenment.Deserialize(R);
                    Achievements.Add(key, achievenment);
                }
            }


            // Stats follow the achievements in the same stream, each written as its enum value as
            // an int and then the stat body.
            if (IsWrite) {
                W.Write(Stats.Count);
                foreach (var item in Stats) {
                    W.Write((int)item.Key);
                    item.Value.Serialize(W);
                }
            }
            else {
                var count = R.ReadInt();
                for (int i = 0; i < count; i++) {
                    var key = (DataStatType)R.ReadInt();
                    // The stat's class is chosen again from its enum value through
                    // DataStat.Create.
                    var stat = DataStat.Create(key);
                    stat.Deserialize(R);
                    Stats.Add(key, stat);
                }
            }
            EndSync();
        }
    }

    public class AchievementManager : Swift.Component, IPersistentUpdate {

        /// <summary>
        /// Set in Init. Stat-based achievements reach stat data through it.
        /// </summary>
        public static AchievementManager Instance;

        public static string SavePath = ClientCfg.PERSISTENT_PATH + "/stat";

        private AchievementData m_data;

        private CGameID m_GameID;
        private Callback<UserStatsReceived_t> m_UserStatsReceived;
        /// <summary>
        /// Set whenever an achievement is set or cleared on Steam. OnPersistentUpdate keeps calling
        /// StoreStats until one call succeeds.
        /// </summary>
        private bool m_StoreStats;

        public override void Init() {
            base.Init();
            Instance = this;

            SingletonObj<EventHub>.I.OnConnectToBrain += OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain += OnDisconnectFromBrain;
            SingletonObj<EventHub>.I.OnCreateNewGame += OnCreateNewGame;
            SingletonObj<EventHub>.I.OnGameEnd += OnGameEnd;
            SingletonObj<EventHub>.I.OnManuallyStopGame += OnManuallyStopGame;
            SingletonObj<EventHub>.I.OnStartGame += OnStartGame;

            GameDriver.I.RegPersistentUpdate(this, true);

            // The app ID is kept so OnUserStatsReceived can ignore stat callbacks meant for other
            // games.
            m_GameID = new CGameID(SteamUtils.GetAppID());
             SteamUserStats.RequestCurrentStats();

            m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);


            LoadData();
        }

        public void OnPersistentUpdate(float deltaTime) {
            if (m_StoreStats) {
                bool bSuccess = SteamUserStats.StoreStats();
                // A failed store leaves the flag set, so the next update retries.
                m_StoreStats = !bSuccess;
            }
        }

        /// <summary>
        /// A missing or unreadable file is replaced by fresh CSV-built data and saved at once.
        /// After a successful read, entries are reconciled with the CSV: new rows are added, rows
        /// no longer in the CSV are dropped, and the file is rewritten only if something changed.
        /// </summary>
        public void LoadData() {
            bool e = false;
            if (File.Exists(SavePath)) {
                try {
                    using (BinaryReader binaryReader = new BinaryReader(new FileStream(SavePath, FileMode.Open))) {
                        // The whole file is read into one buffer and deserialized in one call, so
                        // any exception on a short or corrupt file lands in the catch.
                        RingBuffer ringBuffer = new RingBuffer(binaryReader.ReadBytes((int)binaryReader.BaseStream.Length));
                        m_data = ringBuffer.Read<AchievementData>();
                    } 
                } catch (Exception ex) {
                    Debug.Log("load achievement error."+ex.Message+ex.StackTrace);
                    m_data = new AchievementData().Init();
                    SaveData(m_data);
                    return;
                }
            }
            else {
                m_data = new AchievementData().Init();
                SaveData(m_data);
                return;
            }
			
            foreach (var item in CsvManager.Instance.GetCsvAchievements()) {
                if (!m_data.Achievements.ContainsKey(item.Key)) {
                    // A save holding ids 1 and 2, with a CSV holding 1, 2 and 3, gains a fresh
                    // achievement 3 and is saved again.
                    m_data.Achievements.Add(item.Value.id, CreateAchievement(item.Value));
                    e = true;
                }
            }
            
            // Keys are copied to an array because removing entries from the dictionary while
            // enumerating it would throw.
            foreach (var item in m_data.Achievements.Keys.ToArray()) {
                if (CsvManager.Instance.GetCsvAchievement(item) == null) {
                    m_data.Achievements.Remove(item);
                    e = true;
                }
            }
            if (e) {
                SaveData(m_data);
            }
		}

        public void SaveData() {
            SaveData(m_data);
        }

        public void SaveData(AchievementData data) {
            if (data == null)
                return;
            // FileMode.Create truncates an existing file, so each save replaces the whole
            // contents.
            using (BinaryWriter binaryWriter = new BinaryWriter(new FileStream(SavePath, FileMode.Create))) {
                WriteBuffer writeBuffer = new WriteBuffer();
                writeBuffer.Write(data);
                binaryWriter.Write(writeBuffer.Data);
            }
        }

        public static Achievement CreateAchievement(int id) {
            return CreateAchievement(CsvManager.Instance.GetCsvAchievement(id));
        }

        public static Achievement CreateAchievement(CsvAchievement csv) {
            // The CSV script column is the class name inside this namespace. An unknown name logs
            // and returns null.
            var type = Type.GetType("Dradavio.Achievement." + csv.script);
            if (type == null) {
                Debug.Log("type doesn't exist : " + "Dradavio.Achievement." + csv.script);
                return null;
            }
            var constructor = type.GetConstructor(new Type[0]);
            var achievenment = constructor.Invoke(new object[0]) as Achievement;
            achievenment.Init(csv);
            return achievenment;
        }

        public Achievement GetAchievement(int id) {
            // Linear scan over the dictionary; returns null when the id is absent.
            foreach (var item in m_data.Achievements) {
                if (item.Key == id)
                    return item.Value;
            }
            return null;
        }


        /// <summary>
        /// Fun mode and daily challenge runs never advance achievements. Finished achievements and
        /// those not listening to this check point are skipped before their callback runs.
        /// </summary>
        private void Check(AchievementCheck check, Func<Achievement, bool> a) {
            if (Player.GetPlayer().FunMode) {
                return;
            }

            if (Player.GetPlayer().DailyChallenge) {
                return;
            }

            foreach (var item in m_data.Achievements) {
                var achievement = item.Value;
                if (!achievement.Finished && achievement.CheckPoints.Contains(check)) {
                    if (a(achievement))
                        FinishAchievement(achievement);
                }
            }
        }

        public void CheckOnSataUpdate(DataStat dataStat) {
            // Besides listening to StatUpdate, an achievement must track this exact stat type
            // before its own check runs.
            Check(AchievementCheck.StatUpdate, (a) => a.StatType == dataStat.Type && a.CheckOnStatUpdate(dataStat));
        }

        public void CheckOnMonsterKill(int id) {
            Check(AchievementCheck.MonsterKill, (a) => a.CheckOnMonsterKill(id));
        }

        public void CheckOnBossKill(int id) {
            Check(AchievementCheck.BossKill, (a) => a.CheckOnBossKill(id));
        }

        public void CheckOnBattlePurchase(int id) {
            Check(AchievementCheck.BattlePurchase, (a) => a.CheckOnBattlePurchase(id));
        }

        public void CheckOnGameCleared() {
            Check(AchievementCheck.GameCleared, (a) => a.CheckOnGameCleared());
        }

        public void CheckOnBattleCleared() {
            Check(AchievementCheck.BattleCleared, (a) => a.CheckOnBattleCleared());
        }

        public void CheckOnNodeUpdated() {
            Check(AchievementCheck.NodeUpdated, (a) => a.CheckOnNodeUpdated());
        }

        public void CheckOnGameEnd() {
            Check(AchievementCheck.GameEnd, (a) => a.CheckOnGameEnd());
        }

        /// <summary>
        /// Only unfinished achievements that registered this reset point have their per-run state
        /// cleared.
        /// </summary>
        private void Reset(AchievementReset reset) {
            foreach (var item in m_data.Achievements) {
                var achievement = item.Value;
                if (!achievement.Finished && achievement.ResetPoints.Contains(reset)) {
                    achievement.Reset();
                }
            }
        }

        public void ResetOnGameStart() {
            Reset(AchievementReset.GameStart);
        }

        public void ResetOnBattleEnd() {
            Reset(AchievementReset.BattleEnd);
        }

        public void ResetOnBattleStart() {
            Reset(AchievementReset.BattleStart);
        }

        public void ResetOnGameEnd() {
            Reset(AchievementReset.GameEnd);
        }

        /// <summary>
        /// The local finish comes first, then the event hub notification, then the platform unlock.
        /// </summary>
        public void FinishAchievement(Achievement a) {
            Debug.Log("Achievement chieved " + a.Csv.name);
            a.Finish();
            SingletonObj<EventHub>.I.NotifyFinishAchievement(a);
            SetAchievementOnPlatform(a);
        }

        /// <summary>
        /// Calls GetReward on every finished achievement each time this runs, which is at game
        /// creation and at game end.
        /// </summary>
        public void TryGetReward() {
            foreach (var item in m_data.Achievements) {
                var achievement = item.Value;
                if (achievement.Finished) {
                    achievement.GetReward();
                }
            }
        }

        /// <summary>
        /// Steam achievements are addressed by the CSV script name, the same string that selects
        /// the class. In the editor and on other platforms, only local state changes.
        /// </summary>
        private void SetAchievementOnPlatform(Achievement a) {
            var csv = CsvManager.Instance.GetCsvAchievement(a.ID);
            switch (ClientCfg.PLATFORM) {
                case "EDITOR":
                    break;
                case "STEAM":
                    SteamUserStats.SetAchievement(csv.script);
                    m_StoreStats = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resets both Finished and PreFinished locally, then clears the achievement on Steam as
        /// well.
        /// </summary>
        public void ClearAchievement(Achievement a) {
            Debug.Log("Clear Achievement " + a.Csv.name);
            a.Finished = false;
            a.PreFinished = false;
            ClearAchievementOnPlatform(a);
        }
        private void ClearAchievementOnPlatform(Achievement a) {
            var csv = CsvManager.Instance.GetCsvAchievement(a.ID);
            switch (ClientCfg.PLATFORM) {
                case "EDITOR":
                    break;
                case "STEAM":
                    SteamUserStats.ClearAchievement(csv.script);
                    m_StoreStats = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Once Steam stats arrive, any achievement finished locally but not yet achieved on Steam
        /// is set there again.
        /// </summary>
        private void OnUserStatsReceived(UserStatsReceived_t pCallback) {
            if (!SteamManager.Initialized)
                return;

            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)m_GameID == pCallback.m_nGameID) {
                if (EResult.k_EResultOK == pCallback.m_eResult) {
                    foreach (var item in m_data.Achievements) {
                        var achievement = item.Value;
                        if (achievement.Finished) {
                            bool achieved;
                            SteamUserStats.GetAchievement(achievement.Csv.script, out achieved);
                            if (!achieved) {
                                SetAchievementOnPlatform(achievement);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates and stores the stat on first use, so even a plain read through the getters adds
        /// an entry to the saved stats.
        /// </summary>
        private DataStat MakeSureExist(DataStatType type) {
            if (!m_data.Stats.TryGetValue(type, out var stat)) {
                stat = DataStat.Create(type);
                m_data.Stats[type] = stat;
                return stat;
            }
            return stat;
        }

        public int GetDataStatValue(DataStatType type) {
            var stat = MakeSureExist(type);
            return stat.Value;
        }

        /// <summary>
        /// As in Check, fun mode and daily challenge never change stats.
        /// </summary>
        public void AddDataStatValue(DataStatType type, int i) {
            if (Player.GetPlayer().FunMode) {
                return;
            }
            if (Player.GetPlayer().DailyChallenge) {
                return;
            }
            var stat = MakeSureExist(type);
            // Every change triggers StatUpdate checks at once, using the updated stat.
            stat.AddValue(i);

            CheckOnSataUpdate(stat);
        }

        public List<int> GetDataStatValueList(DataStatType type) {
            var stat = MakeSureExist(type);
            return stat.ValueList;
        }

        public void AddDataStatValueList(DataStatType type, int i) {
            if (Player.GetPlayer().FunMode) {
                return;
            }
            if (Player.GetPlayer().DailyChallenge) {
                return;
            }
            var stat = MakeSureExist(type);
            // A subclass may reject the value, but the check still runs on the unchanged list.
            stat.AddListValue(i);
            
            CheckOnSataUpdate(stat);
        }


        #region event listner
        /// <summary>
        /// Attaching and detaching a node both rerun the node-based checks.
        /// </summary>
        private void OnConnectToBrain(Actor actor, SkillNode node) {
            CheckOnNodeUpdated();
        }
        private void OnDisconnectFromBrain(Actor actor, SkillNode node, BrainNode brain) {
            CheckOnNodeUpdated();
        }

        private void OnCreateNewGame(Player p) {
            TryGetReward();
        }

        /// <summary>
        /// GameEnd checks run first, then clear stats and GameCleared checks, then GameEnd reset
        /// points clear per-game state, and rewards come last. Resetting earlier would wipe state
        /// that the clear checks still read.
        /// </summary>
        private void OnGameEnd(Player p) {
            CheckOnGameEnd();
            if (p.Cleared) {
                // Both lists take the character ID. Each DataStat subclass then filters by
                // difficulty and by duplicates.
                AddDataStatValueList(DataStatType.CharacterClearGame, Player.GetPlayer().CharacterID);
                AddDataStatValueList(DataStatType.CharacterClearGameDifficutlyFive, Player.GetPlayer().CharacterID);
                CheckOnGameCleared();
            }
            ResetOnGameEnd();
            TryGetReward();

        }

        private void OnManuallyStopGame() {
            // A manual stop only resets; no end or clear checks run and no rewards are granted.
            ResetOnGameEnd();
        }
        private void OnStartGame(Player p) {
            ResetOnGameStart();
        }
        #endregion
    }
}
