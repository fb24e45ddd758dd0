/*
 * Achievement met when a game is cleared on exactly Difficulty.One.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class ResearchComplete : ClearGameOnDifficulty
    {
        public override Difficulty Difficulty => Difficulty.One;
    }
}
