/*
 * Screen for choosing which equipped skill, one per SkillIconForReplace under OldSkillIconTrans,
 * gets replaced. Awake collects the icons, gives each one click and hover callbacks, sets the
 * bottom buttons and binds hotkeys. The CurIcon setter keeps Index and every icon's highlight
 * matched to the chosen icon. Left and right moves wrap around the icon array, and Confirm hands
 * the chosen icon's Skill to SelReplaceSkill.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static HotkeyDefine;
using Swift;

namespace Dradavio
{
    /// <summary>
    /// 当前位置无自定义技能槽时，替换当前装备药剂的界面
    /// </summary>
    public class UIReplaceSkill : UIMain
    {
        [SerializeField] ItemIcon ItemIcon;
        [SerializeField] Text NewSkillNameText;
        [SerializeField] Transform OldSkillIconTrans;
        [SerializeField] GeneralBottomBtns GeneralBottomBtns;

        /// <summary>
        /// Filled once in Awake in hierarchy order; the wrap-around moves index into it.
        /// </summary>
        SkillIconForReplace[] OldSkillIcons;
        SkillIconForReplace curIcon;
        /// <summary>
        /// Position of curIcon in OldSkillIcons. It starts at 0 while curIcon is still null.
        /// </summary>
        int Index;

        System.Action OnSelected;

        protected override void Awake()
        {
            base.Awake();
            // Return and Escape both close the screen, and Inventory opens the inventory on top of
            // it.
            GeneralBottomBtns.Show(
                (BottomBtnType.Return, OnReturnToSelect),
                (BottomBtnType.Inventory, OnClickInventory)
            );
            OldSkillIcons = OldSkillIconTrans.GetComponentsInChildren<SkillIconForReplace>();
            foreach (var icon in OldSkillIcons)
            {
                icon.Action_OnClickIconBtn = SelReplaceSkill;
                icon.Action_OnPointerEnterIcon = OnPointerEnterIcon;
            }
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickMoveLeft);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnClickMoveRight);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnReturnToSelect);
            AddHotkeyButtonOp(HotkeyDefine.Inventory, OnClickInventory);
        }

        SkillIconForReplace CurIcon
        {
            get => curIcon;
            // Does nothing when the icon has not changed; otherwise it recomputes Index and
            // highlights only the matching icon.
            set
            {
                if (curIcon == value)
                {
                    return;
                }
                curIcon = value;
                Index = System.Array.IndexOf(OldSkillIcons, CurIcon);
                foreach (var icon in OldSkillIcons)
                {
                    icon.SetSelect(icon == CurIcon);
                }
            }
        }

        public void ShowData(MapActorSkill skill, System.Action onSelected)
        {
        }

        void SelReplaceSkill(MapActorSkill skill)
        {
            Debug.LogError("新技能");
        }

        void OnPointerEnterIcon(SkillIconForReplace icon)
        {
            CurIcon = icon;
        }


        void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Left:
                    OnClickMoveLeft();
                    break;
                case InputDirection.Right:
                    OnClickMoveRight();
                    break;
            }
        }

        void OnClickMoveLeft()
        {
            // Adding Length keeps the operand non-negative, because C# % can return a negative
            // result. With 4 icons and Index 0 this gives (0+4-1)%4 = 3, the last icon.
            CurIcon = OldSkillIcons[(Index + OldSkillIcons.Length - 1) % OldSkillIcons.Length];
        }
        void OnClickMoveRight()
        {
            // With 4 icons and Index 3 this gives (3+1)%4 = 0. Because Index starts at 0 with
            // nothing selected, the first Right lands on icon 1.
            CurIcon = OldSkillIcons[(Index + 1) % OldSkillIcons.Length];
        }

        void OnClickConfirm()
        {
            // Confirm does nothing until an icon has been hovered or moved to.
            if (CurIcon == null)
            {
                return;
            }
            SelReplaceSkill(CurIcon.Skill);
        }

        void OnReturnToSelect()
        {
            CloseUI();
        }

        void OnClickInventory()
        {
            UIManager.Instance.ShowUIContent<UIInventory>("UIInventory", UILayerType.General).ShowUI();
        }
    }
}
