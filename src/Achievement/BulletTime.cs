/*
 * Clear-game achievement for character 4, on Difficulty.One or higher.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class BulletTime : ClearGameByCharacter
    {
        public override int CharacterID => 4;
    }
}
