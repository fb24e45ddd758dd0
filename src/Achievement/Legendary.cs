/*
 * Checked after battle purchases; it walks every purchase the current character offers. It counts
 * those whose purchased count equals the row's max, and returns true as soon as the third such
 * match is found. Otherwise it returns false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Legendary : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.BattlePurchase };
        public override bool CheckOnBattlePurchase(int id)
        {
            var csvCharacter = CsvManager.Instance.GetCsvCharacter(Player.GetPlayer().CharacterID);
            int count = 0;
            foreach(int d in csvCharacter.AllPurchases(Player.GetPlayer()))
            {
                if (Player.GetPlayer().GetPurchasedCount(d) == CsvManager.Instance.GetCsvBattlePurchase(d).max)
                    count++;
                if (count >= 3)
                    return true;
            }
            return false;
        }
    }
}
