/*
 * Completes once any one of the player's brains holds three or more Step-type nodes, as counted by
 * ForeachNodeFromParent, and is rechecked on every node update.
 */
using System.Collections.Generic;

namespace Dradavio.Achievement {
    public class Cavalry : Achievement {

        public override List<AchievementCheck> CheckPoints {
            get;
        } = new List<AchievementCheck> {
            AchievementCheck.NodeUpdated,
        };
        public override bool CheckOnNodeUpdated() {
            foreach (var brain in Player.GetPlayer().Brains) {
                // The count restarts for each brain, so Step nodes spread across several brains
                // never add up to three.
                int num = 0;
                brain.ForeachNodeFromParent(node => {
                    if (node.CsvSkillNode.node_type == (int)NodeType.Step)
                        num++;
                }, false);
                if (num >= 3)
                    return true;
            }
            return false;
        }
    }
}
