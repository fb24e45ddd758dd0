/*
 * Checked on node updates; it passes when a single brain contains both a node of type 21 and a
 * node of type 22. The flags restart for each brain, so the two types split across different
 * brains do not count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Torment : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.NodeUpdated };
        public override bool CheckOnNodeUpdated()
        {
            foreach (var brain in Player.GetPlayer().Brains)
            {
                bool gotDebuff = false, gotDot = false;
                brain.ForeachNodeFromParent(n =>
                {
                    gotDebuff |= n.CsvSkillNode.node_type == 21;
                    gotDot |= n.CsvSkillNode.node_type == 22;
                });
                if (gotDebuff && gotDot)
                    return true;
            }
            return false;
        }
    }
}
