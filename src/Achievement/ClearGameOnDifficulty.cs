/*
 * Base for achievements checked on game clear. It passes only when the run's difficulty equals the
 * subclass's Difficulty, so clearing on any other difficulty does not count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public abstract class ClearGameOnDifficulty : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.GameCleared };
        public abstract Difficulty Difficulty { get; }
        public override bool CheckOnGameCleared()
        {
            return Player.GetPlayer().PlayerGameData.Difficulty == this.Difficulty;
        }
    }
}
