/*
 * Checked on each monster kill; it looks up the killed actor's row and passes when its monster
 * type is Boss or EpicBoss.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Imprisonment : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.MonsterKill };
        public override bool CheckOnMonsterKill(int id)
        {
            var csv = CsvManager.Instance.GetCsvActor(id);
            return csv.monstertype == MonsterType.Boss || csv.monstertype == MonsterType.EpicBoss;
        }
    }
}
