/*
 * Checked on each boss kill; it passes when any of the player's buffs has a ReleaseNode whose
 * skill node type is 20. Buffs without a ReleaseNode are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Wingspan : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.BossKill };
        public override bool CheckOnBossKill(int id)
        {
            foreach(var b in Player.GetPlayer().Buffs)
            {
                if (b.ReleaseNode != null && b.ReleaseNode.CsvSkillNode.node_type == 20)
                    return true;
            }
            return false;
        }
    }
}
