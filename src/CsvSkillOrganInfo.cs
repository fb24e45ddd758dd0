/*
 * Display data for a skill organ. Name is localized by id and is empty when no entry exists. Color
 * is parsed from info_item_text_color on first read.
 */
using UnityEngine;

namespace Dradavio
{
    public class CsvSkillOrganInfo : CsvBase
    {
        public int id;
        public string info_item_icon;
        public string info_item_text_color;
        Color? color;
        public string info_item_bg;
        public string icon;

        public string Name {
            get {
                return CM.GetLocalizeCsvSkillNodeType(id)?.GetContent("name") ?? string.Empty;
            }
        }

        public Color Color {
            get {
                // The parse result is cached even when parsing fails, so a bad string is not
                // retried.
                if (color == null) {
                    ColorUtility.TryParseHtmlString(info_item_text_color, out Color c);
                    color = c;
                }
                return color.Value;
            }
        }
    }
}
