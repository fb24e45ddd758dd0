/*
 * Plain data row of basic skill-node attributes, exposed as auto-properties with no extra logic.
 */
using UnityEngine;

namespace Dradavio
{
    public class CsvSkillNodeBasic : CsvBase
    {
        public int id { get; set; }
        public string icon { get; set; }
        public SkillBigNodeType node_big_type { get; set; }
        public int node_type { get; set; }
        public int back_interface { get; set; }
    }
}
