/*
 * Shows an organ's name, icon and background from its table row and tints every Outline on the
 * name text with the organ's color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class OrganMark : UIContent
    {
        [SerializeField] private Text TxtName;
        [SerializeField] private Image SpriteIcon;
        [SerializeField] private Image SpriteBg;
        private Outline[] Lines;
        private CsvSkillOrganInfo m_organInfo;
        protected override void Awake()
        {
            base.Awake();
            MakeSureLines();
        }
        /// <summary>
        /// Re-reads the name when translatable text is refreshed, which needs Show to have set
        /// m_organInfo first.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            TxtName.text = m_organInfo.Name;
        }

        public void Show(int organID)
        {
            m_organInfo = CsvManager.Instance.GetCsvSkillOrganInfo(organID);
            SpriteIcon.sprite = AssetManager.LoadOrganMark(m_organInfo.info_item_icon, gameObject);
            SpriteBg.sprite = AssetManager.LoadOrganMark(m_organInfo.info_item_bg, gameObject);
            TxtName.text = m_organInfo.Name;
            MakeSureLines();
            foreach (var x in Lines)
            {
                x.effectColor = m_organInfo.Color;
            }
        }
        /// <summary>
        /// Caches the Outline components on first use, so Show works even if it runs before Awake.
        /// </summary>
        private void MakeSureLines()
        {
            if(Lines == null)
            {
                Lines = TxtName.transform.GetComponents<Outline>();
            }
        }
    }
}
