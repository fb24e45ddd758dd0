/*
 * Describes how one skill-node property is displayed. name and Suffix are not stored but looked up
 * as localized text by the string id on every read; the rest are plain columns.
 */
using UnityEngine;

namespace Dradavio
{
    public class CsvSkillNodeProperty : CsvBase {
        public string id;
        public int layer;
        public string name {
            get {
                return CM.GetCsvLocallizeSkillNodeProperty(id).GetContent("name");
            }
        }
        public string icon;
        public string Suffix {
            get {
                return CM.GetCsvLocallizeSkillNodeProperty(id).GetContent("suffix");
            }
        }
        public bool percent;
        public int precision;
        public EnumPropertyUnit frproperty_unit;
        public int show_scale;
        public bool show_zero;
    }
}
