/*
 * Watches the LootCell stat and passes once its value reaches 2000; progress comes from the base
 * StatValue lookup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Overwhelming : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.StatUpdate };
        public override DataStatType StatType => DataStatType.LootCell;
        public override bool CheckOnStatUpdate(DataStat dataStat)
        {
            return dataStat.Value >= 2000;
        }
    }
}
