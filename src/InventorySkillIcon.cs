/*
 * Shows one skill's icon, hides itself for a null skill, and reports clicks with itself as the
 * argument.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class InventorySkillIcon : UIContent
    {
        [SerializeField] private Image IconImg;
        [SerializeField] private GameObject HighlightObj;
        [SerializeField] private Button IconBtn;
        [SerializeField] private Animator Ani;
        public Action<InventorySkillIcon> Action_OnClickIconBtn;

        protected override void Awake()
        {
            base.Awake();
            IconBtn.AddClickOp(OnClickIconBtn, true);
        }

        public void SetSkill(MapActorSkill skill)
        {
            if (skill == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            // The image stays hidden until the async load hands back a sprite, so an earlier
            // skill's sprite is not shown in the meantime.
            IconImg.gameObject.SetActive(false);
            AssetManager.LoadSkillIconAsync(skill, gameObject, (s) =>
            {
                IconImg.gameObject.SetActive(true);
                IconImg.sprite = s;
            });
        }

        public void SetHighlight(bool b)
        {
            // While inactive in the hierarchy the call returns without storing b, so a highlight
            // requested while hidden is not applied later.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            HighlightObj.SetActive(b);
            Ani.SetBool("highlight", b);
        }

        private void OnClickIconBtn()
        {
            Action_OnClickIconBtn?.Invoke(this);
        }
    }
}
