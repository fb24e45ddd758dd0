/*
 * Achievement met when a game is cleared on exactly Difficulty.Four.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class UltimateResearch : ClearGameOnDifficulty
    {
        public override Difficulty Difficulty => Difficulty.Four;
    }
}
