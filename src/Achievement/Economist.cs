/*
 * Clear-game achievement for character 14, on Difficulty.One or higher.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Economist : ClearGameByCharacter
    {
        public override int CharacterID => 14;
    }
}
