/*
 * Passes when the CharacterClearGame stat list holds ten or more entries.
 */
using UnityEngine;

namespace Dradavio.Achievement
{
    public class MadScientist : ClearGameByDiffirentCharacter
    {
        public override int Num => 10;
    }
}
