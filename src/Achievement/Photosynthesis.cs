/*
 * Clear-game achievement for character 3, on Difficulty.One or higher.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Photosynthesis : ClearGameByCharacter
    {
        public override int CharacterID => 3;
    }
}
