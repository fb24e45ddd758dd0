/*
 * Clear-game achievement for character 8, on Difficulty.One or higher.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Ruthless : ClearGameByCharacter
    {
		public override int CharacterID => 8;
    }
}
