/*
 * Checked after each battle purchase; it passes once the player holds four or more brains,
 * whatever was bought.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class BrainStorm : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.BattlePurchase };
        public override bool CheckOnBattlePurchase(int id)
        {
            return Player.GetPlayer().Brains.Count >= 4;
        }
    }
}
