/*
 * Clear-game achievement for character 5, on Difficulty.One or higher.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Leadership : ClearGameByCharacter
    {
        public override int CharacterID => 5;
    }
}
