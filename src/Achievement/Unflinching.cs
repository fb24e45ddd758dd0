/*
 * Checked after each battle purchase; it passes once the player's MaxHP is 8 or more.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Unflinching : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.BattlePurchase };
        public override bool CheckOnBattlePurchase(int id)
        {
            return Player.GetPlayer().MaxHP >= 8;
        }
    }
}
