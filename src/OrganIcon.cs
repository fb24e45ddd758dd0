/*
 * An icon for a skill node that can be filled from one of three sources: a live SkillNode, a
 * CsvSkillNode row, or a CsvSkillNodeBasic row with a rarity given separately. Each ShowData
 * overload stores its source and nulls the other two, so at most one is set at a time, then loads
 * the icon sprite, sets the rarity frame and passes the node's big type to every
 * SkillNodeImgAutoTrans child. Both buttons report the icon itself through
 * Action_OnClickOrganIcon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class OrganIcon : UIContent
    {
        [SerializeField] private Button IconBtn;
        [SerializeField] private Image IconImg;
        [SerializeField] private Image LockedIconImg;
        [SerializeField] private GameObject LowFrameObj;
        [SerializeField] private GameObject MediumFrameObj;
        [SerializeField] private GameObject HighFrameObj;
        [SerializeField] private GameObject SelectedObj;
        [SerializeField] private GameObject LockedObj;
        [SerializeField] private Button LockedIconBtn;
        private Highlightable Highlightable;
        private SkillNodeImgAutoTrans[] ImgAutoTranses;
        public CsvSkillNodeBasic CsvSkillNodeBasic;
        public Action<OrganIcon> Action_OnClickOrganIcon;
        protected override void Awake()
        {
            base.Awake();
            IconBtn.AddClickOp(OnClickIconBtn);
            LockedIconBtn.AddClickOp(OnClickIconBtn);
            // The highlight is shown through SelectedObj.
            this.Highlightable = global::Highlightable.Get(this).SetHighlightSignObj(SelectedObj);
            // Includes inactive children, so hidden image parts still get their type set.
            ImgAutoTranses = GetComponentsInChildren<SkillNodeImgAutoTrans>(true);
        }
        public SkillNode SkillNode { get; private set; }
        public void ShowData(SkillNode skillNode)
        {
            SkillNode = skillNode;
            CsvSkillNode = null;
            CsvSkillNodeBasic = null;
            this.IconImg.sprite = AssetManager.LoadSkillIcon(SkillNode.CsvSkillNode.icon, gameObject);
            this.SetRarity(skillNode.CsvSkillNode.quality);
            foreach (var x in ImgAutoTranses)
            {
                x.SetType(SkillNode.SkillBigNodeType);
            }
        }
        public CsvSkillNode CsvSkillNode { get; private set; }
        public void ShowData(CsvSkillNode csv)
        {
            CsvSkillNode = csv;
            SkillNode = null;
            CsvSkillNodeBasic = null;
            this.IconImg.sprite = AssetManager.LoadSkillIcon(CsvSkillNode.icon, gameObject);
            this.SetRarity(CsvSkillNode.quality);
            foreach (var x in ImgAutoTranses)
            {
                x.SetType(CsvSkillNode.node_big_type);
            }
        }
        public void ShowData(CsvSkillNodeBasic csv, SkillNodeRarity rarity)
        {
            CsvSkillNode = null;
            SkillNode = null;
            CsvSkillNodeBasic = csv;
            // Only this overload also fills the locked image, so SetLocked(true) shows the
            // matching icon.
            this.LockedIconImg.sprite = this.IconImg.sprite = AssetManager.LoadSkillIcon(CsvSkillNodeBasic.icon, gameObject);
            this.SetRarity(rarity);
            foreach (var x in ImgAutoTranses)
            {
                x.SetType(csv.node_big_type);
            }
        }
        /// <summary>
        /// Exactly one frame shows for Low, Medium or High; any other rarity value hides all three.
        /// </summary>
        public void SetRarity(SkillNodeRarity rarity)
        {
            LowFrameObj.SetActive(rarity == SkillNodeRarity.Low);
            MediumFrameObj.SetActive(rarity == SkillNodeRarity.Medium);
            HighFrameObj.SetActive(rarity == SkillNodeRarity.High);
        }
        private void OnClickIconBtn()
        {
            Action_OnClickOrganIcon?.Invoke(this);
        }
        public void UpdateHighlight(bool b)
        {
            this.Highlightable.UpdateHighlight(b);
        }
        /// <summary>
        /// Swaps the normal icon for the locked overlay.
        /// </summary>
        public void SetLocked(bool b)
        {
            IconImg.gameObject.SetActive(!b);
            LockedObj.SetActive(b);
        }
    }
}
