/*
 * Shows one character skill description from CSV data in whichever of three texts matches the
 * skill's type (debuff, buff or general) and hides the other two.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class CharacterFeatureUnit : UIContent
    {
        [SerializeField] private Text DebuffText;
        [SerializeField] private Text BuffText;
        [SerializeField] private Text NeutralText;

        /// <summary>
        /// Last id shown, starting at 1, so a translation refresh displays the same entry again.
        /// </summary>
        int m_id = 1;
        
        /// <summary>
        /// Runs again on translation refresh so the description is re-read for the current id.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            SetContent(m_id);
        }

        public void SetContent(int id)
        {
            m_id = id;
            var csv = CsvManager.Instance.GetCsvCharacterSkill(id);
            var desc = csv.desc;
            var type = csv.skill_type;
            // A type outside the three cases leaves all three texts hidden and their contents
            // unchanged.
            DebuffText.gameObject.SetActive(type == EnumCharacterType.Debuff);
            BuffText.gameObject.SetActive(type == EnumCharacterType.Buff);
            NeutralText.gameObject.SetActive(type == EnumCharacterType.General);
            switch (type)
            {
                case EnumCharacterType.Debuff:
                    DebuffText.text = desc;
                    break;
                case EnumCharacterType.Buff:
                    BuffText.text = desc;
                    break;
                case EnumCharacterType.General:
                    NeutralText.text = desc;
                    break;
                default:
                    break;
            }
        }
    }
}
