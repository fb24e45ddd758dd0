/*
 * Fills one summary row with a loot entry's icon and name plus a damage total. The four-argument
 * Show also fills level, elapsed time and damage per second. The two-argument Show hides those
 * three texts and shows damage only.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class SkillSummaryDataUnit : UIContent
    {
        [SerializeField]
        private Image IconImg;
        [SerializeField]
        private Text NameText;
        [SerializeField]
        private Text LvText;
        [SerializeField]
        private Text TimeText;
        [SerializeField]
        private Text DamageText;
        [SerializeField]
        private Text DpsText;

        public void Show(CsvLootInfo info, int lv, float sec, int d)
        {
            LvText.gameObject.SetActive(true);
            TimeText.gameObject.SetActive(true);
            DpsText.gameObject.SetActive(true);

            IconImg.sprite = AssetManager.LoadSkillIcon(info.icon, gameObject);
            NameText.text = info.name;
            LvText.text = lv.ToString();
            // The "mm" format prints only the minutes component, so 3725 seconds (1 h 2 min 5 s)
            // shows as 02:05.
            TimeText.text = TimeSpan.FromSeconds(sec).ToString(@"mm\:ss");
            DamageText.text = d.ToString();
            // Float division truncated to int. Example: 1500 damage over 60 seconds shows 25.
            DpsText.text = ((int)(d / sec)).ToString();
        }
        public void Show(CsvLootInfo info, int d)
        {
            LvText.gameObject.SetActive(false);
            TimeText.gameObject.SetActive(false);
            DpsText.gameObject.SetActive(false);

            IconImg.sprite = AssetManager.LoadSkillIcon(info.icon, gameObject);
            NameText.text = info.name;
            DamageText.text = d.ToString();
        }
    }
}
