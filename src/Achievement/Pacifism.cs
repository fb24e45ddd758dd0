/*
 * Passes when a battle is cleared with no monster kill recorded since the last Reset. Any kill
 * sets a flag, and Reset, listed for BattleStart, clears it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Pacifism : Achievement
    {
        /// <summary>
        /// Not written by Sync, so it is held only in memory.
        /// </summary>
        private bool killed = false;
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.MonsterKill, AchievementCheck.BattleCleared };
        public override List<AchievementReset> ResetPoints { get; } = new() { AchievementReset.BattleStart };
        public override bool CheckOnMonsterKill(int id)
        {
            killed = true;
            return false;
        }
        public override bool CheckOnBattleCleared()
        {
            return killed == false;
        }
        public override void Reset()
        {
            killed = false;
        }
    }
}
