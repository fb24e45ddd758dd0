/*
 * Detail panel for one skill or potion. It sets the matching name text, banner and ItemIcon, fills
 * the description and an optional list of term descriptions, and reports hovers and clicks to its
 * owner. CurMode records which kind was set and gates ShowDetail, so SetSkill or SetPotion must
 * come first. Clicks come either from BgBtn directly or, for hits on other targets in the unit,
 * through ClickEvent, which Awake registers with OpManager together with OnClickBgBtn. LateUpdate
 * shows MoreHint whenever the scroll content overflows vertically.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Dradavio
{
    public class ItemInfoUnit : UIContent, IPointerEnterHandler, IPointerClickHandler
    {
        /// <summary>
        /// NULL means no item is set; SetSkill or SetPotion with null sets it, and ShowDetail then
        /// does nothing.
        /// </summary>
        public enum Mode
        {
            NULL = -1,
            Skill = 0,
            Potion = 1,
        }

        [SerializeField] private Button BgBtn;
        [SerializeField] private ItemIcon ItemIcon;
        [SerializeField] private Text SkillNameText;
        [SerializeField] private Text SkillLvText;
        [SerializeField] private Text RedPotionNameText;
        [SerializeField] private Text BluePotionNameText;
        [SerializeField] private Text SkillTagsText;
        [SerializeField] private Text DescText;
        [SerializeField] private Text SkillEntryText;
        [SerializeField] private GameObject HighlightFrame;
        [SerializeField] private ScrollRect ScrollRect;
        [SerializeField] private GameObject SkillBanner;
        [SerializeField] private GameObject RedBanner;
        [SerializeField] private GameObject BlueBanner;
        [SerializeField] private MoreHint MoreHint;
        [SerializeField] private Text TermsDetail;
        public Action<ItemInfoUnit> Action_OnPointerEnter;
        public Action<ItemInfoUnit> Action_OnClickUnit;
        private readonly StringBuilder m_sb = new();
        public MapActorSkill Skill { get; private set; }
        public Potion Potion { get; private set; }

        private readonly UnityEvent ClickEvent = new();

        protected override void Awake()
        {
            base.Awake();
            BgBtn.AddClickOp(OnClickBgBtn, true);
            OpManager.Instance.AddClickOp(ClickEvent, "DefaultOpName", OnClickBgBtn);
        }

        /// <summary>
        /// Re-evaluated every frame, so the hint appears or disappears as the content grows or
        /// shrinks.
        /// </summary>
        protected override void LateUpdate()
        {
            MoreHint.gameObject.SetActive((ScrollRect.VerticalOverflow()));
        }

        private bool effectedByPotion = true;

        private Mode CurMode = Mode.NULL;


        public void SetEffctedByPotion(bool effect)
        {
            effectedByPotion = effect;
        }

        public void SetSkill(MapActorSkill skill, bool detail)
        {
            // A null skill hides the whole unit and leaves CurMode NULL; Potion is not cleared
            // here.
            gameObject.SetActive(skill != null);
            Skill = skill;
            if (Skill == null)
            {
                CurMode = Mode.NULL;
                return;
            }

            CurMode = Mode.Skill;

            SkillNameText.gameObject.SetActive(true);
            SkillLvText.gameObject.SetActive(true);
            SkillTagsText.gameObject.SetActive(true);
            SkillBanner.SetActive(true);

            RedPotionNameText.gameObject.SetActive(false);
            BluePotionNameText.gameObject.SetActive(false);
            RedBanner.SetActive(false);
            BlueBanner.SetActive(false);

            SkillEntryText.gameObject.SetActive(false);

            // Scroll content goes back to y = 0 (keeping x) so a newly shown item starts at its
            // top rather than where the previous one was scrolled.
            ScrollRect.content.localPosition = new Vector3(ScrollRect.content.localPosition.x, 0);

            ItemIcon.SetSkill(Skill);
            List<int> tags = new List<int>();
            m_sb.Clear();
            var n = 0;
            // Tags with hidedesc are skipped, and n counts the names already written so the
            // separator goes only between visible ones: tags A, B (hidden), C give "A, C".
            for (int i = 0; i < tags.Count; i++)
            {
                CsvTag tag = CsvManager.Instance.GetCsvTag(tags[i]);

                if (tag.hidedesc)
                {
                    continue;
                }

                if (n > 0)
                {
                    m_sb.Append(", ");
                }

                m_sb.Append(tag.name);
                n++;
            }

            SkillTagsText.text = m_sb.ToString();
            m_sb.Clear();

            ShowDetail(detail);
        }

        public void SetPotion(Potion potion, bool detail)
        {
            gameObject.SetActive(potion != null);
            Potion = potion;
            if (Potion == null)
            {
                CurMode = Mode.NULL;
                return;
            }

            CurMode = Mode.Potion;

            SkillNameText.gameObject.SetActive(false);
            SkillLvText.gameObject.SetActive(false);
            SkillTagsText.gameObject.SetActive(false);
            SkillEntryText.gameObject.SetActive(false);
            SkillBanner.SetActive(false);

            // The type picks the name text and banner; a type other than Red or Blue hides both,
            // yet the name below still goes to BluePotionNameText because the ternary tests only
            // for Red.
            RedPotionNameText.gameObject.SetActive(Potion.Csv.type == PotionType.Red);
            BluePotionNameText.gameObject.SetActive(Potion.Csv.type == PotionType.Blue);
            RedBanner.SetActive(Potion.Csv.type == PotionType.Red);
            BlueBanner.SetActive(Potion.Csv.type == PotionType.Blue);

            ScrollRect.content.localPosition = new Vector3(ScrollRect.content.localPosition.x, 0);

            ItemIcon.SetPotion(Potion);
            (Potion.Csv.type == PotionType.Red ? RedPotionNameText : BluePotionNameText).text = Potion.Csv.name;
            // DescString passes through TermExtract.ExtractTerm before display; ShowDetail calls
            // another overload on the same string to collect term ids into a set.
            DescText.text = TermExtract.ExtractTerm(Potion.Csv.DescString);

            ShowDetail(detail);
        }

        /// <summary>
        /// With detail false both extra texts are hidden. With detail true, term descriptions are
        /// gathered only in Potion mode, so a skill yields an empty set and TermsDetail stays
        /// hidden.
        /// </summary>
        public void ShowDetail(bool detail)
        {
            if (CurMode == Mode.NULL)
            {
                return;
            }

            if (!detail)
            {
                TermsDetail.gameObject.SetActive(false);
                SkillEntryText.gameObject.SetActive(false);
                return;
            }

            // A HashSet means a term named several times in the description is described once.
            HashSet<int> terms = new HashSet<int>();
            if (CurMode == Mode.Potion)
            {
                TermExtract.ExtractTerm(Potion.Csv.DescString, terms);
            }

            TermsDetail.gameObject.SetActive(terms.Count > 0);
            if (terms.Count > 0)
            {
                TermsDetail.text = TermExtract.CombineTermDesc(terms);
            }
        }

        public void SetHighlight(bool b)
        {
            HighlightFrame.SetActive(b);
            // Highlighting also starts the icon's idle animation; removing it stops the animation
            // and resets its position.
            ItemIcon.PlayIdle(b);
        }

        public void ManualScroll(float v)
        {
            ScrollRect.ManualScrollVertical(v);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Action_OnPointerEnter?.Invoke(this);
        }

        public void OnClickBgBtn()
        {
            Action_OnClickUnit?.Invoke(this);
        }

        public void SetMoreHintWithR(bool b)
        {
            MoreHint.SetWithR(b);
        }

        /// <summary>
        /// Clicks that hit BgBtn are left to the Button's own listener; a hit on any other raycast
        /// target is forwarded through ClickEvent, the event Awake registered with OpManager.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.pointerCurrentRaycast.gameObject != BgBtn.gameObject)
            {
                ClickEvent.Invoke();
            }
        }
    }
}
