/*
 * Data row holding nothing but a string id, with no parsing or logic.
 */
using UnityEngine;

namespace Dradavio
{
    public class CsvSkillOrganEffectInventory : CsvBase
    {
        public string id { get; set; }
    }
}
