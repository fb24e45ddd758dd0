/*
 * Drives an inventory screen with two pages, skills and potions, chosen by page buttons or the
 * page-left/right hotkeys through the CurType setter. Awake binds the hotkeys, the skill icon
 * clicks and the EventHub detail notification. The CurType, CurSkillIocn and CurPotionIcon setters
 * each refresh the shared ItemInfoUnit and the icon highlights, so selection changes must go
 * through them rather than the backing fields. Movement hotkeys step around the skill row with
 * wraparound, or across the potion grid (four icons per row) without wraparound. While the right
 * stick is held vertically, the info panel scrolls every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIInventory : UIMain
    {
        /// <summary>
        /// Shared detail panel that shows whichever skill or potion is selected; each selection
        /// setter writes into it.
        /// </summary>
        [SerializeField] protected ItemInfoUnit ItemInfoUnit;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] private GameObject        SkillListObj;
        [SerializeField] private GameObject        PotionListObj;
        [SerializeField] private GameObject        LBTipObj;
        [SerializeField] private GameObject        RBTipObj;
        [SerializeField] private GameObject        QTipObj;
        [SerializeField] private GameObject        ETipObj;
        [SerializeField] private GameObject        SkillPageSelObj;
        [SerializeField] private GameObject        SkillPageUnselObj;
        [SerializeField] private GameObject        PotionPageSelObj;
        [SerializeField] private GameObject        PotionPageUnselObj;
        [SerializeField] protected Transform       SkillIconTrans;
        [SerializeField] private Transform              PotionModifyTrans;
        [SerializeField] private ScrollRect             StateModifyScroll;
        [SerializeField] protected GameObject           ScrollMoreHint;
        [SerializeField] protected RectTransform        PotionListTrans;
        [SerializeField] private Button                 SkillPageBtn;
        [SerializeField] private Button                 PotionPageBtn;
        [SerializeField] protected ScrollRect PotionScrollRect;


        protected override void Awake()
        {
            base.Awake();
            // Icons are gathered in hierarchy order, and that array order defines CurSkillIndex
            // and the order of left/right stepping.
            SkillIcons = SkillIconTrans.GetComponentsInChildren<InventorySkillIcon>();
            foreach (var item in SkillIcons)
            {
                item.Action_OnClickIconBtn = OnClickSkillIcon;
            }
            AddHotkeyButtonOp(HotkeyDefine.PageLeft, OnClickPageLeft);
            AddHotkeyButtonOp(HotkeyDefine.PageRight, OnClickPageRight);
            AddHotkeyButtonOp(HotkeyDefine.Detail, OnClickDetail);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickEscape);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickMoveLeft);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight,OnClickMoveRight);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnClickMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnClickMoveDown);
            AddHotkeyButtonOp(HotkeyDefine.Inventory, OnClickInventory);
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStick);
            
            SkillPageBtn.AddClickOp(OnClickSkillPageBtn);
            PotionPageBtn.AddClickOp(OnClickPotionPageBtn);

            ItemInfoUnit.SetMoreHintWithR(true);
            // Paired with the unsubscribe in OnDestroy; without that, the EventHub singleton would
            // keep calling into this destroyed object.
            SingletonObj<EventHub>.I.OnNotifySetInfoDetail += OnNotifySetInfoDetail;
            
            GeneralBottomBtns.Show((BottomBtnType.Return, OnClickEscape),
                                   (BottomBtnType.Detail, OnClickDetail));
        }

        /// <summary>
        /// The array order sets the page cycling order, and TypeIndex is an index into this array.
        /// </summary>
        private ItemType[] Pages = new ItemType[]
        {
            ItemType.Skill,
            ItemType.Potion,
        };

        private List<PotionModifierUnit> PotionModifierUnits = new List<PotionModifierUnit>();

        /// <summary>
        /// List order is grid order, read row by row with potionIconHorizenNum icons per row; only
        /// the first PotionCount entries can be reached by navigation.
        /// </summary>
        protected List<InventoryPotionIcon> InventoryPotionIcons = new List<InventoryPotionIcon>();

        protected override void Update()
        {
            base.Update();
            // These are re-evaluated every frame so the prompts follow an input-mode switch
            // immediately: LB/RB for gamepad, Q/E for keyboard.
            LBTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
            RBTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
            QTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            ETipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);

            // moveVertical stays set while the stick is held, so the panel scrolls again on each
            // frame; the sign is flipped before it reaches ManualScroll.
            if (moveVertical.HasValue)
            {
                ItemInfoUnit.ManualScroll(-moveVertical.Value);
            }
        }

        protected override void LateUpdate()
        {
            // The hint shows only on the potion page, and only when the potion list content
            // overflows its scroll view vertically.
            ScrollMoreHint.SetActive(CurType == ItemType.Potion && UIExt.VerticalOverflow(PotionScrollRect));
        }

        protected ItemType curType;
        /// <summary>
        /// The setter rejects the potion page when the player has no potions: it shows a localized
        /// tip and leaves curType and the visible page unchanged. Otherwise it reads
        /// Skills[CurSkillIndex] or CurPotionIcon, so these must already be valid before the page
        /// is switched.
        /// </summary>
        protected ItemType CurType
        {
            get => curType;
            set
            {
                if (value == ItemType.Potion && Player.GetPlayer().Potions.Count == 0)
                {
                    this.ShowGeneralTip("没有药剂提示".Localize());
                    return;
                }
                curType = value;
                // Array.IndexOf returns -1 for a type missing from Pages; for Skill and Potion it
                // gives 0 and 1.
                TypeIndex = Array.IndexOf(Pages, curType);
                SkillListObj.SetActive(curType == ItemType.Skill);
                SkillPageSelObj.SetActive(curType == ItemType.Skill);
                SkillPageUnselObj.SetActive(curType != ItemType.Skill);
                PotionListObj.SetActive(curType == ItemType.Potion);
                PotionPageSelObj.SetActive(curType == ItemType.Potion);
                PotionPageUnselObj.SetActive(curType != ItemType.Potion);
                switch (CurType)
                {
                    case ItemType.Skill:
                        ItemInfoUnit.SetSkill(Skills[CurSkillIndex], ShowDetail);
                        CurSkillIocn.SetHighlight(true);
                        break;
                    case ItemType.Potion:
                        ItemInfoUnit.SetPotion(CurPotionIcon.Potion, ShowDetail);
                        CurPotionIcon.SetHighlight(true);
                        break;
                    default:
                        break;
                }
            }
        }

        protected int TypeIndex;
    
        protected InventorySkillIcon[]       SkillIcons;
        protected MapActorSkill[]            Skills;
        protected InventorySkillIcon         curSkillIocn;

        /// <summary>
        /// The index is derived from the icon's position in SkillIcons, and Skills is read at that
        /// same index, so the two arrays must line up. The info panel is refreshed only while the
        /// skill page is shown, so picking a skill in the background does not overwrite a potion on
        /// display.
        /// </summary>
        protected virtual InventorySkillIcon CurSkillIocn
        {
            get => curSkillIocn;
            set
            {
                curSkillIocn = value;
                CurSkillIndex = Array.IndexOf(SkillIcons, curSkillIocn);
                if (CurType == ItemType.Skill)
                {
                    ItemInfoUnit.SetSkill(Skills[CurSkillIndex], ShowDetail);
                }
                foreach (var item in SkillIcons)
                {
                    item.SetHighlight(item == curSkillIocn);
                }
            }
        }
        protected int CurSkillIndex;
        /// <summary>
        /// The modulus used for wrapping left/right; it is the number of skill icons taking part in
        /// navigation.
        /// </summary>
        protected int SkillCount;

       

        protected InventoryPotionIcon curPotionIcon;

        /// <summary>
        /// Highlights exactly one icon and refreshes the panel only on the potion page, but it
        /// always scrolls PotionScrollRect to bring the icon into view. A null value would fail at
        /// the panel or scroll step.
        /// </summary>
        protected InventoryPotionIcon CurPotionIcon
        {
            get => curPotionIcon;
            set
            {
                curPotionIcon = value;
                foreach (var item in InventoryPotionIcons)
                {
                    item.SetHighlight(item == curPotionIcon);
                }
                if (CurType == ItemType.Potion)
                {
                    ItemInfoUnit.SetPotion(curPotionIcon.Potion, ShowDetail);
                }

                PotionScrollRect.MakeSureScrollShowContentVertical((RectTransform)curPotionIcon.transform, 10f);
            }
        }

        protected int PotionCount;
        
        /// <summary>
        /// Potion icons per grid row; up and down move by this amount. From index 5, up gives 1;
        /// from index 2, up gives -2, which MoveCurPotionIconSel ignores.
        /// </summary>
        const int potionIconHorizenNum = 4;
        

        /// <summary>
        /// Not cached here: every read and write goes to GameDataManager, so the setting outlasts
        /// this screen.
        /// </summary>
        protected bool ShowDetail
        {
            get => GameDataManager.Instance.GetInfoDetail();
            set => GameDataManager.Instance.SetInfoDetail(value);
        }

        public virtual void ShowUI()
        {
            var player = Player.GetPlayer();
            SkillCount = 0;
            Debug.LogError("新技能");
        }

        /// <summary>
        /// Worked example with two pages and TypeIndex 0: (0 - 1 + 2) % 2 = 1, which is Potion.
        /// Adding Length keeps the operand non-negative, because C# % takes the sign of the
        /// dividend. If there are no potions, the CurType setter refuses the change and the page
        /// stays.
        /// </summary>
        protected void OnClickPageLeft() => CurType = Pages[(TypeIndex - 1 + Pages.Length) % Pages.Length];
        protected void OnClickPageRight() => CurType = Pages[(TypeIndex + 1) % Pages.Length];

        protected void OnClickDetail()
        {
            // Only the stored flag changes here; the panel itself is updated in
            // OnNotifySetInfoDetail.
            ShowDetail = !ShowDetail;
        }

        /// <summary>
        /// Notifications are ignored while this screen is inactive, so a hidden inventory leaves
        /// its panel alone.
        /// </summary>
        protected void OnNotifySetInfoDetail(bool b)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            ItemInfoUnit.ShowDetail(b);
        }


        protected void OnClickEscape()
        {
            CloseUI();
        }

        /// <summary>
        /// Worked example with SkillCount 5 at index 0: (0 + 5 - 1) % 5 = 4, so the selection wraps
        /// to the last icon.
        /// </summary>
        protected void OnClickMoveLeft()
        {
            if (CurType == ItemType.Skill)
            {
                CurSkillIocn = SkillIcons[(CurSkillIndex + SkillCount - 1) % SkillCount];
            }
            else if (CurType == ItemType.Potion)
            {
                MoveCurPotionIconSel(-1);
            }
        }

        /// <summary>
        /// With SkillCount 5 at index 4: (4 + 1) % 5 = 0, so the selection wraps to the first icon.
        /// </summary>
        protected void OnClickMoveRight()
        {
            if (CurType == ItemType.Skill)
            {
                CurSkillIocn = SkillIcons[(CurSkillIndex + 1) % SkillCount];
            }
            else if (CurType == ItemType.Potion)
            {
                MoveCurPotionIconSel(1);
            }
        }

        /// <summary>
        /// Up and down act only on the potion grid; the skills form a single row with no vertical
        /// movement.
        /// </summary>
        protected void OnClickMoveUp()
        {
            if (CurType == ItemType.Potion)
            {
                MoveCurPotionIconSel(- potionIconHorizenNum);
            }
        }

        protected void OnClickMoveDown()
        {
            if (CurType == ItemType.Potion)
            {
                MoveCurPotionIconSel(+ potionIconHorizenNum);
            }
        }

        /// <summary>
        /// A diagonal vector triggers both a horizontal and a vertical step, horizontal first.
        /// </summary>
        protected void OnDirectionMove(Vector2 v2)
        {
            if (v2 == Vector2.zero)
            {
                return;
            }
            if (v2.x < 0)
            {
                OnClickMoveLeft();
            }
            else if (v2.x > 0)
            {
                OnClickMoveRight();
            }

            if (v2.y > 0)
            {
                OnClickMoveUp();
            }
            else if (v2.y < 0)
            {
                OnClickMoveDown();
            }
        }

        /// <summary>
        /// The inventory hotkey closes the screen, just as Escape does.
        /// </summary>
        protected void OnClickInventory()
        {
            CloseUI();
        }

        /// <summary>
        /// No wraparound: a target outside [0, PotionCount) is ignored. For example, with
        /// PotionCount 6, moving down from 3 gives 7, so nothing happens. If the current icon is
        /// not in the list, IndexOf returns -1 and the target becomes i - 1.
        /// </summary>
        protected void MoveCurPotionIconSel(int i)
        {
            var idx = InventoryPotionIcons.IndexOf(CurPotionIcon) + i;
            if (idx < 0 || idx >= PotionCount)
            {
                return;
            }
            CurPotionIcon = InventoryPotionIcons[idx];
        }

        /// <summary>
        /// Holds the latest right-stick Y while it is non-zero, and null when the stick is idle.
        /// </summary>
        float? moveVertical;

        /// <summary>
        /// Any non-zero Y counts, with no dead zone, and each report replaces the previous value.
        /// </summary>
        protected void OnRightStick(Vector2 v2)
        {
            var axisY = v2.y;
            if (axisY != 0)
            {
                moveVertical = axisY;
            }
            else
            {
                moveVertical = null;
            }
        }

        protected void OnClickSkillPageBtn()
        {
            CurType = ItemType.Skill;
        }

        protected void OnClickPotionPageBtn()
        {
            CurType = ItemType.Potion;
        }

        /// <summary>
        /// Clicking the icon that is already selected skips the setter and its panel refresh and
        /// highlight loop.
        /// </summary>
        protected void OnClickSkillIcon(InventorySkillIcon icon)
        {
            if (icon == CurSkillIocn)
            {
                return;
            }
            CurSkillIocn = icon;
        }

        protected void OnClickPotionIcon(InventoryPotionIcon icon)
        {
            if (icon == CurPotionIcon)
            {
                return;
            }
            CurPotionIcon = icon;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnNotifySetInfoDetail -= OnNotifySetInfoDetail;
        }
    }
}
