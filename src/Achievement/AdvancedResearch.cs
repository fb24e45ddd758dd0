/*
 * Achievement met when a game is cleared on exactly Difficulty.Two.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class AdvancedResearch : ClearGameOnDifficulty
    {
        public override Difficulty Difficulty => Difficulty.Two;
    }
}
