/*
 * Base for achievements tied to the CharacterClearGame stat. The check passes when the stat's
 * value list holds at least Num entries. Progress is reported as that list's count rather than as
 * a single value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public abstract class ClearGameByDiffirentCharacter : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.StatUpdate };
        public abstract int Num { get; }
        public override DataStatType StatType => DataStatType.CharacterClearGame;
        public override bool CheckOnStatUpdate(DataStat dataStat)
        {
            return dataStat.ValueList.Count >= Num;
        }
        public override int StatValue()
        {
            return AchievementManager.Instance.GetDataStatValueList(StatType).Count;
        }
    }
}
