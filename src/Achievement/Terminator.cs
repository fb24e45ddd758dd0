/*
 * Checked on node updates; it passes when any of the player's brains reports ten or more child
 * nodes from ChildNodeCount.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Terminator : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.NodeUpdated };
        public override bool CheckOnNodeUpdated()
        {
            foreach(var brain in Player.GetPlayer().Brains)
            {
                if (brain.ChildNodeCount() >= 10)
                    return true;
            }
            return false;
        }
    }
}
