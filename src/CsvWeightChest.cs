/*
 * Weight row holding bronze, silver and gold chest numbers for one id.
 */
using UnityEngine;

namespace Dradavio
{
    public class CsvWeightChest : CsvBase
    {
        public int id;
        public int bronze;
        public int silver;
        public int gold;
    }

}
