/*
 * Clear-game achievement for character 1, on Difficulty.One or higher.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Rookie : ClearGameByCharacter
    {
        public override int CharacterID => 1;
    }
}
