/*
 * Presents a reward choice screen where the player picks one of several skills or potions shown on
 * the ItemInfoUnit children of UpgradeOptionTrans. Each public Show method records the mode and
 * the offered array, fills every unit (units past the end of the array get null), selects the
 * first unit, and sets up the bottom buttons and the reroll cost. Hotkeys, pointer events and the
 * per-frame Update then move the highlight through the CurUnit setter, which keeps CurIndex and
 * every unit's highlight in step. Giving up grants tech points, closes the UI and raises the
 * end-of-reward event, while rerolling asks PlayerManager for a fresh array in Skill or Potion
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UObject = UnityEngine.Object;
using UnityEngine.Events;

namespace Dradavio
{
    public class UISelectReward : UIMain
    {
        [SerializeField] private Transform UpgradeOptionTrans;
        [SerializeField] private Button RerollBtn;
        /// <summary>
        /// Prompt objects for the reroll key; Update shows the one that matches the current input
        /// device.
        /// </summary>
        [SerializeField] private GameObject RerollKeyboard, RerollController;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] private Canvas ChildCanvas;
        /// <summary>
        /// Its sorting order is kept one above the main canvas each frame, and ChildCanvas two
        /// above, so particles sit between the canvas and the child canvas.
        /// </summary>
        [SerializeField] private ParticleSystemRenderer PSR;
        /// <summary>
        /// Its ChestGainCell state, when it exits, triggers the deferred tech point grant stored in
        /// Action_OnGainCellAniEnd.
        /// </summary>
        [SerializeField] private Animator GainTechPoint;
        [SerializeField] private Text GainCellNumText;
        /// <summary>
        /// Hidden while the gain animation plays, so the choices only appear once the points are
        /// granted.
        /// </summary>
        [SerializeField] private GameObject RewardSelsObj;
        [SerializeField] private Text CostRerollText;
        /// <summary>
        /// Collected once in Awake, and their order is the index into Skills or Potions.
        /// </summary>
        private ItemInfoUnit[] UpgradeOptionUnits;
        private ItemInfoUnit curUnit;
        /// <summary>
        /// 当前鼠标的光标对准的Unit
        /// </summary>
        private ItemInfoUnit CurUnit
        {
            get => curUnit;
            set
            {
                curUnit = value;
                // Array.IndexOf gives -1 when the value is not one of the units.
                CurIndex = Array.IndexOf(UpgradeOptionUnits, CurUnit);
                foreach (var unit in UpgradeOptionUnits)
                {
                    // Only the unit equal to the new value stays highlighted, and a null value
                    // clears every highlight.
                    unit.SetHighlight(unit == curUnit);
                }
            }
        }
        private int CurIndex;
        private PlayerManager PM => GameCore.I.Get<PlayerManager>();

        private Mode CurMode;
        public enum Mode
        {
            InitialSkill,
            Skill,
            Potion,
            SkillRetain,
        }
        /// <summary>
        /// Set false for InitialSkill and SkillRetain, which makes OnClickGiveUpBtn return without
        /// doing anything.
        /// </summary>
        private bool CanGiveUp;
        private int GiveUpTechPoint;
        private MapActorSkill[] Skills;
        private Potion[] Potions;
        private ChestType ChestType;

        /// <summary>
        /// Groups the arguments of each Show method by mode; the tuples mirror the parameter lists
        /// of ShowSkillReward and ShowChestReward.
        /// </summary>
        public class RewardGroupData
        {
            public Mode Mode;
            public (MapActorSkill[] skills, int giveUpTechPoint) SkillReward;
            public MapActorSkill[] InitialSkills;
            public (Potion[] potions, ChestType chestType, bool gainCell, int num, int giveUpTechPoint) ChestReward;
            public MapActorSkill[] SkillRetain;
        }

        protected override void Awake()
        {
            base.Awake();
            // Unity's GetComponentsInChildren without includeInactive skips inactive children, so
            // only units active at Awake are managed.
            UpgradeOptionUnits = UpgradeOptionTrans.GetComponentsInChildren<ItemInfoUnit>();
            foreach (var unit in UpgradeOptionUnits)
            {
                unit.Action_OnPointerEnter = OnPointerEnterUnit;
                unit.Action_OnClickUnit = OnClickUnit;
            }
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnSelCurItem);
            AddHotkeyButtonOp(HotkeyDefine.Detail, OnClickDetailBtn);
            AddHotkeyButtonOp(HotkeyDefine.GiveUp, OnClickGiveUpBtn);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickLeftBtn);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnClickRightBtn);
            AddHotkeyButtonOp(HotkeyDefine.ResetOrReroll, OnClickRerollBtn);
            AddHotkeyButtonOp(HotkeyDefine.Inventory, OnClickInventory);
            // MoveUp and MoveDown receive a pressed or released flag, and DirectionMove receives a
            // stick vector; all three feed the movedown state that Update reads.
            AddHotkeyOp(HotkeyDefine.MoveDown, OnClickMoveDown);
            AddHotkeyOp(HotkeyDefine.MoveUp, OnClickMoveUp);
            AddHotkeyOp(HotkeyDefine.DirectionMove, OnDirectionMovePersistent);
            RerollBtn.AddClickOp(OnClickRerollBtn);
            // Callback fires on every state exit of this animator; OnGainCellAniEnd filters by
            // state name.
            AnimatorStateBehaviour.Regist(GainTechPoint, AnimatorStateBehaviour.StateType.OnStateExit, OnGainCellAniEnd);
            // Cost changes arrive while the screen is open, so the shown reroll cost is refreshed;
            // these handlers are removed in OnDestroy.
            EventHub.I.OnSkillRerollCostUpdated += RefreshRerollState;
            EventHub.I.OnPotionRerollCostUpdated += RefreshRerollState;
            EventHub.I.OnNotifySetInfoDetail += OnNotifySetInfoDetail;
        }

        protected override void Update()
        {
            base.Update();
            // Polled every frame, so switching between keyboard and gamepad swaps the prompt at
            // once.
            RerollKeyboard.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            RerollController.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
            // A held up or down scrolls the selected unit by one step every frame: true scrolls +1
            // and false scrolls -1.
            if (movedown != null)
            {
                CurUnit.ManualScroll(movedown.Value ? 1 : -1);
            }
            PSR.sortingOrder = m_canvas.sortingOrder + 1;
            ChildCanvas.sortingOrder = m_canvas.sortingOrder + 2;
        }

        //选技能
        public void ShowSkillReward(MapActorSkill[] skills, int giveUpTechPoint)
        {
            ShowSkillRewardInternal(skills, giveUpTechPoint);
        }
        private void ShowSkillRewardInternal(MapActorSkill[] skills, int giveUpTechPoint)
        {
            // With three units and two skills, units 0 and 1 get the skills and unit 2 gets null.
            GiveUpTechPoint = giveUpTechPoint;
            CanGiveUp = true;
            CurMode = Mode.Skill;
            Skills = skills;
            for (int i = 0; i < UpgradeOptionUnits.Length; i++)
            {
                ItemInfoUnit unit = UpgradeOptionUnits[i];
                if (i >= Skills.Length)
                {
                    unit.SetSkill(null, ShowDetail);
                }
                else
                {
                    unit.SetSkill(Skills[i], ShowDetail);
                }
            }
            // The first unit is selected whatever the array length, so UpgradeOptionUnits must not
            // be empty.
            CurUnit = UpgradeOptionUnits[0];
            GainTechPoint.gameObject.SetActive(false);
            RewardSelsObj.SetActive(true);

            GeneralBottomBtns.SetGiveUpCellNum(GiveUpTechPoint);
            RefreshRerollState();
            // The bottom bar lists Detail, Confirm, GiveUp and Inventory, each wired to the same
            // handler as its hotkey.
            GeneralBottomBtns.Show((BottomBtnType.Detail, OnClickDetailBtn), (BottomBtnType.Confirm, OnSelCurItem), (BottomBtnType.GiveUp, OnClickGiveUpBtn), (BottomBtnType.Inventory, OnClickInventory));
        }

        public void ShowInitialSkill(MapActorSkill[] skills)
        {
            ShowInitialSkillInternal(skills);
        }

        private void ShowInitialSkillInternal(MapActorSkill[] skills)
        {
            // The first skill pick can't be skipped or rerolled, and its bottom bar offers only
            // Detail and Confirm.
            CanGiveUp = false;
            CurMode = Mode.InitialSkill;
            Skills = skills;
            for (int i = 0; i < UpgradeOptionUnits.Length; i++)
            {
                ItemInfoUnit unit = UpgradeOptionUnits[i];
                if (i >= Skills.Length)
                {
                    unit.SetSkill(null, ShowDetail);
                }
                else
                {
                    unit.SetSkill(Skills[i], ShowDetail);
                }
            }
            CurUnit = UpgradeOptionUnits[0];
            GainTechPoint.gameObject.SetActive(false);
            RewardSelsObj.SetActive(true);
            RefreshRerollState();
            GeneralBottomBtns.Show((BottomBtnType.Detail, OnClickDetailBtn), (BottomBtnType.Confirm, OnSelCurItem));
        }
        /// <summary>
        /// 选药水，带gainCell表示带获得科技点的Animator
        /// </summary>
        public void ShowChestReward(Potion[] potions, ChestType chestType, bool gainCell, int num, int giveUpTechPoint)
        {
            ShowChestRewardInternal(potions, chestType, gainCell, num, giveUpTechPoint);
        }
        private void ShowChestRewardInternal(Potion[] potions, ChestType chestType, bool gainTechPoint, int num, int giveUpTechPoint)
        {
            CanGiveUp = true;
            GiveUpTechPoint = giveUpTechPoint;
            CurMode = Mode.Potion;
            Potions = potions;
            ChestType = chestType;
            for (int i = 0; i < UpgradeOptionUnits.Length; i++)
            {
                ItemInfoUnit unit = UpgradeOptionUnits[i];
                if (i >= Potions.Length)
                {
                    unit.SetPotion(null, ShowDetail);
                }
                else
                {
                    unit.SetPotion(Potions[i], ShowDetail);
                }
            }
            CurUnit = UpgradeOptionUnits[0];
            GainCellNumText.text = num.ToString();
            // With gainTechPoint the animation shows first and the choices stay hidden until the
            // callback below runs.
            GainTechPoint.gameObject.SetActive(gainTechPoint);
            RewardSelsObj.SetActive(!gainTechPoint);
            RefreshRerollState();
            if (gainTechPoint)
            {
                // Grants num points, restores the choices and then clears itself, so the grant
                // happens at most once per chest even if give-up also invokes it.
                Action_OnGainCellAniEnd = () =>
                {
                    PM.AddTechPoint(num);
                    GainTechPoint.gameObject.SetActive(false);
                    RewardSelsObj.SetActive(true);
                    Action_OnGainCellAniEnd = null;
                };
            }
            GeneralBottomBtns.SetGiveUpCellNum(GiveUpTechPoint);
            GeneralBottomBtns.Show((BottomBtnType.Detail, OnClickDetailBtn), (BottomBtnType.Confirm, OnSelCurItem), (BottomBtnType.GiveUp, OnClickGiveUpBtn), (BottomBtnType.Inventory, OnClickInventory));
        }
        /// <summary>
        /// 选已选技能
        /// </summary>
        public void ShowActorSkillsRetain(MapActorSkill[] skills)
        {
            ShowActorSkillsRetainInternal(skills);
        }
        private void ShowActorSkillsRetainInternal(MapActorSkill[] skills)
        {
            CanGiveUp = false;
            CurMode = Mode.SkillRetain;
            Skills = skills;
            for (int i = 0; i < UpgradeOptionUnits.Length; i++)
            {
                ItemInfoUnit unit = UpgradeOptionUnits[i];
                if (i >= Skills.Length)
                {
                    unit.SetSkill(null, ShowDetail);
                }
                else
                {
                    unit.SetSkill(Skills[i], ShowDetail);
                }
            }
            CurUnit = UpgradeOptionUnits[0];
            GainTechPoint.gameObject.SetActive(false);
            RewardSelsObj.SetActive(true);

            // Give-up is disabled in this mode, so the button shows zero points.
            GeneralBottomBtns.SetGiveUpCellNum(0);
            RefreshRerollState();
            GeneralBottomBtns.Show((BottomBtnType.Detail, OnClickDetailBtn), (BottomBtnType.Confirm, OnSelCurItem), (BottomBtnType.Inventory, OnClickInventory));
        }

        private Action Action_OnGainCellAniEnd;
        private void OnGainCellAniEnd(AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Exits of other states are ignored.
            if (stateInfo.IsName("ChestGainCell"))
            {
                Action_OnGainCellAniEnd?.Invoke();
            }
        }
        private void OnSelCurItem()
        {
            Debug.LogError("新技能");
        }

        /// <summary>
        /// The flag is stored in GameDataManager, so it persists across screens and is passed to
        /// each unit whenever the units are filled.
        /// </summary>
        private bool ShowDetail
        {
            get => GameDataManager.Instance.GetInfoDetail();
            set => GameDataManager.Instance.SetInfoDetail(value);
        }
        private void OnClickDetailBtn()
        {
            // Units are updated by OnNotifySetInfoDetail when that event arrives, not directly
            // here.
            ShowDetail = !ShowDetail;
        }

        private void OnNotifySetInfoDetail(bool b)
        {
            // While hidden the event is ignored; the units pick up the stored flag the next time a
            // Show method fills them.
            if (!gameObject.activeInHierarchy) return;
            foreach (var unit in UpgradeOptionUnits)
            {
                unit.ShowDetail(b);
            }
        }

        /// <summary>
        /// 放弃技能
        /// </summary>
        private void OnClickGiveUpBtn()
        {
            if (!CanGiveUp)
            {
                return;
            }
            // A pending gain animation is resolved first, so a player who gives up during it
            // receives both amounts, for example num 3 plus GiveUpTechPoint 2 for 5 points.
            Action_OnGainCellAniEnd?.Invoke();
            PM.AddTechPoint(GiveUpTechPoint);
            CloseUI();
            EventHub.I.NotifyEndGetReward();
        }

        /// <summary>
        /// The wrap range for left and right comes from this array's Count, not from the number of
        /// units.
        /// </summary>
        private IList CurArr => CurMode == Mode.Potion ? Potions : Skills;

        private void OnDirectionMove(Vector2 v2)
        {
            if (v2.x > 0.5f)
            {
                OnClickRightBtn();
            }
            else if (v2.x < -0.5f)
            {
                OnClickLeftBtn();
            }
        }
        private void OnDirectionMovePersistent(Vector2 v2)
        {
            // A dead zone of 0.5 applies; inside it both directions are released so scrolling
            // stops.
            if (v2.y > 0.5f)
            {
                OnClickMoveUp(true);
            }
            else if (v2.y < -0.5f)
            {
                OnClickMoveDown(true);
            }
            else
            {
                OnClickMoveUp(false);
                OnClickMoveDown(false);
            }
        }

        private void OnClickLeftBtn()
        {
            // Adding Count keeps the sum non-negative before the modulo: with Count 3 and CurIndex
            // 0 this gives (0+3-1)%3 = 2, wrapping to the last entry.
            CurUnit = UpgradeOptionUnits[(CurIndex + CurArr.Count - 1) % CurArr.Count];
        }
        private void OnClickRightBtn()
        {
            // With Count 3 and CurIndex 2 this gives (2+3+1)%3 = 0, wrapping to the first entry.
            CurUnit = UpgradeOptionUnits[(CurIndex + CurArr.Count + 1) % CurArr.Count];
        }

        private void OnPointerEnterUnit(ItemInfoUnit unit)
        {
            // Hovering the current unit again skips re-running the setter's highlight loop.
            if (unit != CurUnit)
            {
                CurUnit = unit;
            }
        }
        private void OnClickUnit(ItemInfoUnit unit)
        {
            CurUnit = unit;
            // A click selects and confirms in one step.
            OnSelCurItem();
        }

        /// <summary>
        /// 重新获得技能or药水
        /// </summary>
        private void OnClickRerollBtn()
        {
            // InitialSkill does nothing here, and SkillRetain has no case, so reroll is inert in
            // both.
            switch (CurMode)
            {
                case Mode.InitialSkill:
                    break;
                case Mode.Skill:
                    // When the validity check fails, a localized tip is shown and PlayerManager is
                    // not asked to reroll.
                    if (!PM.RerollSkillValid())
                    {
                        this.ShowGeneralTip("科技点不足提示".Localize());
                        break;
                    }
                    // Skills is replaced only when the reroll succeeds; units past the new length
                    // are hidden, and CurUnit is left as it was.
                    if (PM.RerollSkill(out var skills))
                    {
                        Skills = skills;
                        for (int i = 0; i < UpgradeOptionUnits.Length; i++)
                        {
                            ItemInfoUnit unit = UpgradeOptionUnits[i];
                            if (i >= Skills.Length)
                            {
                                unit.gameObject.SetActive(false);
                                unit.SetSkill(null, ShowDetail);
                            }
                            else
                            {
                                unit.SetSkill(Skills[i], ShowDetail);
                            }
                        }
                    }
                    break;
                case Mode.Potion:
                    // Validity and cost depend on the ChestType saved when the chest reward was
                    // shown.
                    if (!PM.RerollChestValid(ChestType))
                    {
                        this.ShowGeneralTip("科技点不足提示".Localize());
                        break;
                    }
                    if (PM.RerollPotion(ChestType, out var potions))
                    {
                        Potions = potions;
                        for (int i = 0; i < UpgradeOptionUnits.Length; i++)
                        {
                            ItemInfoUnit unit = UpgradeOptionUnits[i];
                            if (i >= Potions.Length)
                            {
                                unit.gameObject.SetActive(false);
                                unit.SetPotion(null, ShowDetail);
                            }
                            else
                            {
                                unit.SetPotion(Potions[i], ShowDetail);
                            }
                        }
                    }
                    break;
            }
        }

        private void OnClickInventory()
        {
            // The inventory can't be opened during the first skill pick, and a localized tip is
            // shown instead.
            if (this.CurMode == Mode.InitialSkill)
            {
                this.ShowGeneralTip("无法查看战利品提示".Localize());
                return;
            }
       
            UIManager.Instance.ShowUIContent<UIInventory>("UIInventory", UILayerType.General).ShowUI();
        }

        private void RefreshRerollState()
        {
            Player player = Player.GetPlayer();
            // The reroll button appears only in Skill and Potion modes, with its cost read from
            // PlayerManager for that mode.
            switch (CurMode)
            {
                case Mode.Skill:
                    RerollBtn.gameObject.SetActive(true);
                    CostRerollText.text = PM.RerollSkillCost().ToString();
                    break;
                case Mode.InitialSkill:
                    RerollBtn.gameObject.SetActive(false);
                    break;
                case Mode.Potion:
                    RerollBtn.gameObject.SetActive(true);
                    CostRerollText.text = PM.RerollChestCost(ChestType).ToString();
                    break;
                case Mode.SkillRetain:
                    RerollBtn.gameObject.SetActive(false);
                    break;
            }
        }
        /// <summary>
        /// 持续稳定的MoveDown
        /// </summary>
        private void OnClickMoveDown(bool b)
        {
            if (b)
            {
                movedown = true;
            }
            else
            {
                // A release clears the state only if the current direction is down, so releasing
                // down after pressing up keeps the upward scroll.
                if (movedown != null && movedown.Value)
                {
                    movedown = null;
                }
            }
        }
        /// <summary>
        /// 持续稳定的MoveUp
        /// </summary>
        private void OnClickMoveUp(bool b)
        {
            if (b)
            {
                movedown = false;
            }
            else
            {
                // Mirrors OnClickMoveDown: a release clears the state only when the current
                // direction is up.
                if (movedown != null && !movedown.Value)
                {
                    movedown = null;
                }
            }
        }

        /// <summary>
        /// Null means no scroll, true means scroll down (+1) and false means scroll up (-1); Update
        /// reads it every frame.
        /// </summary>
        private bool? movedown = null;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the handlers stops EventHub from calling into this instance after it is
            // destroyed.
            EventHub.I.OnSkillRerollCostUpdated -= RefreshRerollState;
            EventHub.I.OnPotionRerollCostUpdated -= RefreshRerollState;
            EventHub.I.OnNotifySetInfoDetail -= OnNotifySetInfoDetail;
        }
    }
}
