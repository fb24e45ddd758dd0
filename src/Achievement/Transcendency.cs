/*
 * Achievement met when a game is cleared on exactly Difficulty.Three.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Transcendency : ClearGameOnDifficulty
    {
        public override Difficulty Difficulty => Difficulty.Three;
    }
}
