/*
 * Base for achievements checked on game clear. It passes when the player's CharacterID equals the
 * subclass's CharacterID and the run's difficulty is at least Difficulty.One.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement
{
    public abstract class ClearGameByCharacter : Achievement
    {
        public override List<AchievementCheck> CheckPoints { get; } = new() { AchievementCheck.GameCleared };
        public abstract int CharacterID { get; }
        public override bool CheckOnGameCleared()
        {
            return Player.GetPlayer().CharacterID == CharacterID && Player.GetPlayer().PlayerGameData.Difficulty >= Difficulty.One;
        }
    }
}
