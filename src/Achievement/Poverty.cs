/*
 * Clear-game achievement for character 15, on Difficulty.One or higher.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Poverty : ClearGameByCharacter
    {
        public override int CharacterID => 15;
    }
}
