/*
 * Data row for a potion modifier; PotionModifierInfo divides its values by a nonzero exscale.
 */
using UnityEngine;

namespace Dradavio
{
    public class CsvPotionModifier : CsvBase
    {
        public int tid;
        public string name;
        public bool percent;
        public bool spicial;
        public int exscale;
    }

}
