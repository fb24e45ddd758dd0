/*
 * Watches the MonsterKilled stat and passes once its value reaches 5000; progress comes from the
 * base StatValue lookup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Conquerer : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.StatUpdate };
        public override DataStatType StatType => DataStatType.MonsterKilled;
        public override bool CheckOnStatUpdate(DataStat dataStat)
        {
            return dataStat.Value >= 5000;
        }
    }
}
