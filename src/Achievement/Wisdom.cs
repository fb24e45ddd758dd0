/*
 * Clear-game achievement for character 2, on Difficulty.One or higher.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Wisdom : ClearGameByCharacter
    {
        public override int CharacterID => 2;
    }
}
