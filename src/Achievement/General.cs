/*
 * Checked when skill nodes change; it counts nodes of type 24 across all the player's brains and
 * passes at three. The counter is not reset for each brain, so nodes in different brains add
 * together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class General : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.NodeUpdated };
        public override bool CheckOnNodeUpdated()
        {
            int counter = 0;
            foreach(var brain in Player.GetPlayer().Brains)
            {
                brain.ForeachNodeFromParent(n =>
                {
                    if (n.CsvSkillNode.node_type == 24)
                        counter++;
                });
                if (counter >= 3)
                    return true;
            }
            return false;
        }
    }
}
