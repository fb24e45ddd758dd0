/*
 * Shows a potion modifier's name and a signed value, in percent when its row is marked percent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class PotionModifierUnit : UIContent
    {
        [SerializeField] private Text NameText;
        [SerializeField] private Text ValueText;
        public void Show(int id, float v)
        {
            CsvPotionModifier csv = CsvManager.Instance.GetCsvPotionModifier(id);
            NameText.text = csv.name;
            if(csv.percent)
            {
                v *= 100;
            }
            // 0.15 as a percent prints "+15%", -2 prints "-2", and zero prints "+0".
            ValueText.text = (v >= 0 ? $"+{v}" : $"{v}") + (csv.percent ? "%" : "");
        }
    }
}
