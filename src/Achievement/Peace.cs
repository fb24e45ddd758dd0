/*
 * Clear-game achievement for character 13, on Difficulty.One or higher.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Peace : ClearGameByCharacter
    {
        public override int CharacterID => 13;
    }
}
