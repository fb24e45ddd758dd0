/*
 * Icon for picking a skill to swap out. SetSkill only stores the skill. Clicking reports the
 * stored skill through Action_OnClickIconBtn, and pointer entry reports the icon itself through
 * Action_OnPointerEnterIcon. SetSelect turns the highlight frame on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Dradavio
{
    public class SkillIconForReplace : UIContent, IPointerEnterHandler
    {
        [SerializeField]
        private Image SkillImg;
        [SerializeField]
        private Text LvText;
        [SerializeField]
        private Button IconBtn;
        [SerializeField]
        private GameObject HighlightFrame;
        private bool m_sync;
        public MapActorSkill Skill { get; private set; }

        public System.Action<MapActorSkill> Action_OnClickIconBtn;
        public System.Action<SkillIconForReplace> Action_OnPointerEnterIcon;

        protected override void Awake()
        {
            base.Awake();
            IconBtn.AddClickOp(OnClickIconBtn);
        }

        public void SetSkill(MapActorSkill skill)
        {
            Skill = skill;
        }

        private void OnClickIconBtn()
        {
            // The skill stored at click time is passed on, and it may be null if SetSkill was
            // never called.
            Action_OnClickIconBtn?.Invoke(this.Skill);
        }

        public void SetSelect(bool b)
        {
            // A highlight frame is optional; without one, SetSelect does nothing.
            if (HighlightFrame != null)
            {
                HighlightFrame.SetActive(b);
            }
        }

        /// <summary>
        /// Unity calls this from the event system when the pointer enters this object, because the
        /// class implements IPointerEnterHandler.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            Action_OnPointerEnterIcon?.Invoke(this);
        }
    }
}
