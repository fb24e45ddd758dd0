/*
 * Passes when the CharacterClearGame stat list holds three or more entries.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class Versatility : ClearGameByDiffirentCharacter
    {
        public override int Num => 3;
    }
}
