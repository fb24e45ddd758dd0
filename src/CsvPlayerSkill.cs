/*
 * Data row holding a player skill's tid and its raw description text.
 */
using UnityEngine;

namespace Dradavio
{
    public class CsvPlayerSkill : CsvBase
    {
        public int tid;
        public string desc;
    }
}
