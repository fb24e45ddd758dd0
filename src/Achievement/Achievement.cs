/*
 * Base type for achievements that are saved through Swift's SerializableData. A subclass lists the
 * events it reacts to in CheckPoints and ResetPoints, and overrides the matching Check method;
 * every Check method here returns false by default. Finish marks the achievement done. GetReward
 * then grants the rewards listed in its CSV row, and clears PreFinished once any grant succeeds.
 * StatValue reports progress from a shared stat held by AchievementManager, or from the finished
 * flag when StatType is None. Sync stores only the ID, the two flags and the two times.
 */
using System;
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio.Achievement
{
    public abstract class Achievement : Swift.SerializableData
    {
        public int ID = 0;
        public bool Finished = false;
        /// <summary>
        /// True from Finish until a GetReward call in which at least one grant returned true.
        /// </summary>
        public bool PreFinished = false;
        public DateTime FinishTime = default;
        public DateTime RewardTime = default;
        public virtual List<AchievementCheck> CheckPoints { get; } = new();
        public virtual List<AchievementReset> ResetPoints { get; } = new();
        /// <summary>
        /// Row cache filled on the first read of Csv; it is not part of Sync.
        /// </summary>
        private CsvAchievement csv;

        public virtual DataStatType StatType => DataStatType.None;

        public CsvAchievement Csv
        { 
            get
            {
                // Loaded lazily by ID; a null result is looked up again on the next read.
                if (csv == null)
                {
                    csv = CsvManager.Instance.GetCsvAchievement(ID);
                }
                return csv;
            }
        }

        /// <summary>
        /// Copies only the id; the row itself is still fetched lazily through Csv.
        /// </summary>
        public void Init(CsvAchievement csv)
        {
            this.ID = csv.id;
        }
        public virtual bool CheckOnStatUpdate(DataStat dataStat)
        {
            return false;
        }
        public virtual bool CheckOnMonsterKill(int id)
        {
            return false;
        }
        public virtual bool CheckOnBossKill(int id)
        {
            return false;
        }
        public virtual bool CheckOnBattlePurchase(int id)
        {
            return false;
        }
        public virtual bool CheckOnGameCleared()
        {
            return false;
        }
        public virtual bool CheckOnBattleCleared()
        {
            return false;
        }
        public virtual bool CheckOnNodeUpdated()
        {
            return false;
        }
        public virtual bool CheckOnGameEnd()
        {
            return false;
        }
        public virtual void Reset()
        {

        }
        public void Finish()
        {
            this.Finished = true;
            this.FinishTime = DateTime.Now;
            this.PreFinished = true;
        }
        public void GetReward()
        {
            // Rewards are granted only after Finish has run.
            if (!this.Finished)
                return;
            var result = false;
            // Each reward id in the row is turned into its reward row before the switch below.
            var rewards = Csv.rewards.Map(id => CsvManager.Instance.GetCsvAchievementReward(id));
            foreach(var reward in rewards)
            {
                switch(reward.type)
                {
                    case AchievementReward.None:
                        break;
                    case AchievementReward.Character:
                        // Uses a non-short-circuit OR, so every grant still runs after an earlier
                        // one returned true.
                        result = result | GameData.GetData().UnlockCharacter(reward.value);
                        break;
                    case AchievementReward.Organ:
                        result = result | GameData.GetData().UnlockOrgan(reward.value);
                        break;
                    case AchievementReward.Difficulty:
                        result = result | GameData.GetData().UnlockDifficulty(reward.value);
                        break;
                    case AchievementReward.EndlessDifficulty:
                        result = result | GameData.GetData().UnlockEndlessDifficulty(reward.value);
                        break;
                    case AchievementReward.ReservePoint:
                        // This grant passes the achievement's own ID rather than reward.value.
                        result = result | GameData.GetData().AddEndlessReservePointByAchivement(ID);
                        break;
                    case AchievementReward.FunMode:
                        result = result | GameData.GetData().UnlockFunMode();
                        break;
                    case AchievementReward.DailyChallenge:
                        result = result | GameData.GetData().UnlockDailyChallenge();
                        break;
                }
            }
            // If no grant returned true, PreFinished stays set and RewardTime stays unchanged, so
            // a later call can try again.
            if (result)
            {
                Debug.Log("got achievement reward " + Csv.name);
                this.PreFinished = false;
                this.RewardTime = DateTime.Now;
            }
        }
        /// <summary>
        /// With no stat, progress is 1 while unfinished and 0 once finished. Otherwise the shared
        /// stat value is returned, for example 1200 when StatType is MonsterKilled and the stat
        /// holds 1200.
        /// </summary>
        public virtual int StatValue()
        {
            if (StatType == DataStatType.None)
            {
                if (Finished) return 0;
                else return 1;
            }
            else
            {
                return AchievementManager.Instance.GetDataStatValue(StatType);
            }
        }
        protected override void Sync()
        {
            // Fields are synced in this fixed sequence; CheckPoints, ResetPoints and the cached
            // row are left out.
            this.BeginSync();
            this.SyncInt(ref ID);
            this.SyncBool(ref Finished);
            this.SyncBool(ref PreFinished);
            this.SyncDateTime(ref FinishTime);
            this.SyncDateTime(ref RewardTime);
            this.EndSync();
        }
    }
}
