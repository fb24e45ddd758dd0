/*
 * Shows a set of skill node choices in one of three modes (level-up reward, purchase, pass-level
 * reward) and lets the player pick one or reroll the set by mouse, keyboard or gamepad. ShowUI
 * binds the given nodes to the child info units and sets the mode. The mode drives the title
 * objects, the reroll cost text, and which PlayerManager select or reroll call a click goes to. A
 * successful reroll increments the player's roll count and calls ShowUI again with the new nodes
 * in the same mode. The highlighted unit lives in CurUnit, with its position in CurIndex, and
 * left/right input cycles it; up/down or right-stick input sets a tri-state flag that Update turns
 * into continuous scrolling of that unit.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Dradavio
{
    public class UISelectSkillNodeReward : UIMain
    {
        /// <summary>
        /// Update sets this renderer's sorting order to one above the panel canvas and ChildCanvas
        /// to two above, every frame, so the particles draw over the panel and the child canvas
        /// draws over the particles.
        /// </summary>
        [SerializeField] private ParticleSystemRenderer PSR;
        [SerializeField] private Canvas ChildCanvas;
        [SerializeField] private Transform SkillNodeInfoList;
        [SerializeField] private Text RerollCostText;
        [SerializeField] private Button RerollBtn;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] private GameObject RerollKeyboard;
        [SerializeField] private GameObject RerollController;
        [SerializeField] private Text CellNumText;
        [SerializeField] private GameObject PassLevelRewardTitleObj;
        [SerializeField] private GameObject LevelUpRewardTitleObj;
        [SerializeField] private GameObject LevelUpRewardTimesObj;
        [SerializeField] private Text LevelUpRewardTimesText;

        /// <summary>
        /// Gathered once in Awake from the active children of SkillNodeInfoList. Their order is the
        /// left/right cycling order, and ShowUI hides those past the node count.
        /// </summary>
        private SkillNodeInfoUnit[] SkillNodeInfoUnits;
        /// <summary>
        /// Reroll button tint captured in Awake, so ShowUI can restore it after graying the button
        /// while rolling is forbidden.
        /// </summary>
        private Color RollButtonOrlColor;
        public enum Mode
        {
            LevelUpReward,
            Purchase,
            PassLevel,
        }

        /// <summary>
        /// Fetched on every access rather than cached, so it always reflects the current player
        /// object.
        /// </summary>
        private Player Player => Player.GetPlayer();
        protected override void Awake()
        {
            base.Awake();
            GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickConfirmBtn), (BottomBtnType.SkillNode, OnClickSkillNode));
            RerollBtn.AddClickOp(OnClickRerollBtn);
            SkillNodeInfoUnits = SkillNodeInfoList.GetComponentsInChildren<SkillNodeInfoUnit>();
            foreach (var unit in SkillNodeInfoUnits)
            {
                unit.Action_OnClickUnitBtn = OnClickUnit;
                unit.Action_OnPointerEnter = OnPointerEnterUnit;
                unit.SetWithR(true);
            }

            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirmBtn);
            AddHotkeyButtonOp(HotkeyDefine.ResetOrReroll, OnClickRerollBtn);
            AddHotkeyButtonOp(HotkeyDefine.Inventory, OnClickSkillNode);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickLeftBtn);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnClickRightBtn);
            AddHotkeyOp(HotkeyDefine.MoveDown, OnClickMoveDown);
            AddHotkeyOp(HotkeyDefine.MoveUp, OnClickMoveUp);
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStickMovePersistent);

            // Keeps the cell count text live while the panel exists; OnDestroy removes the
            // handler.
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated += ShowCellNum;
            RollButtonOrlColor = RerollBtn.image.color;
        }

        private Mode curMode;
        private SkillNodeInfoUnit curUnit;
        private int CurIndex;
        private SkillNode[] CurNodes;
        protected override void Update()
        {
            base.Update();
            // Both reroll hint objects are re-evaluated every frame, so the hint follows an input
            // mode switch without any event.
            RerollKeyboard.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            RerollController.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
            // While a direction is held this runs every frame: true scrolls the highlighted unit
            // by 1, false by -1, and null leaves it alone.
            if (movedown.HasValue)
                CurUnit.ManualScroll(movedown.Value ? 1 : -1);
            PSR.sortingOrder = m_canvas.sortingOrder + 1;
            ChildCanvas.sortingOrder = m_canvas.sortingOrder + 2;
        }

        /// <summary>
        /// Setting the mode refreshes the titles, the remaining-times text and the reroll cost; the
        /// times row is hidden only for Purchase.
        /// </summary>
        private Mode CurMode
        {
            get => curMode;
            set
            {
                curMode = value;
                PassLevelRewardTitleObj.SetActive(curMode == Mode.PassLevel);
                LevelUpRewardTitleObj.SetActive(curMode == Mode.LevelUpReward);
                LevelUpRewardTimesObj.SetActive(curMode != Mode.Purchase);
                // Sum of both chances minus one, e.g. 1 pass-level chance and 2 level-up chances
                // display 2.
                LevelUpRewardTimesText.text = (Player.PassLevelSkillNodeSelectChance + Player.LevelUpSkillNodeSelectChance - 1).ToString();
                // The cost is read when the mode is set, so the ShowUI call after each reroll
                // shows the updated cost.
                switch (curMode)
                {
                    case Mode.LevelUpReward:
                        RerollCostText.text = PlayerManager.I.GetRerollLevelUpRewardCost().ToString();break;
                    case Mode.Purchase:
                        RerollCostText.text = PlayerManager.I.GetRerollPurchaseSkillNodeCost().ToString();break;
                    case Mode.PassLevel:
                        RerollCostText.text = PlayerManager.I.GetRerollPassLevelSkillNodeCost().ToString();break;
                }
            }
        }
        /// <summary>
        /// The setter recomputes CurIndex with Array.IndexOf and repaints every unit, so only the
        /// unit equal to the new value stays highlighted.
        /// </summary>
        private SkillNodeInfoUnit CurUnit
        {
            get => curUnit;
            set
            {
                curUnit = value;
                CurIndex = Array.IndexOf(SkillNodeInfoUnits, CurUnit);
                foreach (var unit in SkillNodeInfoUnits)
                    unit.UpdateHighlight(unit == curUnit);
            }
        }
        
        /// <summary>
        /// Units with index below nodes.Length are shown and bound to nodes[i]; the rest are
        /// hidden. With 4 units and 3 nodes, the fourth unit is hidden.
        /// </summary>
        public void ShowUI(SkillNode[] nodes, Mode mode)
        {
            CurNodes = nodes;
            CurMode = mode;
            for (var i = 0; i < SkillNodeInfoUnits.Length; i++)
            {
                var unit = SkillNodeInfoUnits[i];
                var state=i < nodes.Length;
                unit.gameObject.SetActive(state);
                if (state)
                {
                    var node = nodes[i];
                    unit.SetSkillNode(node);
                }
            }

            // Selection resets to the first unit on every show, including the redraw after a
            // reroll.
            CurUnit = SkillNodeInfoUnits[0];
            ShowCellNum();
            // Pass-level mode on the first two levels opens tutorial pages 3 and 5.
            if (mode == Mode.PassLevel)
            {
                if (Player.CurLevelCount == 1)
                    UITutorial.AutoShowUI(3);
                if (Player.CurLevelCount == 2)
                    UITutorial.AutoShowUI(5);
            }
            // Only the tint changes here; clicks still reach OnClickRerollBtn, which checks the
            // same flag and shows a tip.
            RerollBtn.image.color = Player.FobidRollNode ? Color.gray : RollButtonOrlColor;
        }

        private void ShowCellNum()
        {
            CellNumText.text = Player.Cell.ToString();
        }

        /// <summary>
        /// Confirm acts exactly like clicking the highlighted unit.
        /// </summary>
        private void OnClickConfirmBtn()
        {
            OnClickUnit(CurUnit);
        }

        private void OnClickSkillNode()
        {
            var ui = UIManager.Instance.ShowUIContent<UISkillWorkshop>("UISkillWorkshop", UILayerType.General);
            ui.ShowUI(CurUnit.SkillNode);
        }
        
        /// <summary>
        /// Hovering moves the highlight; the check avoids repainting all units when the pointer
        /// re-enters the current one.
        /// </summary>
        private void OnPointerEnterUnit(SkillNodeInfoUnit unit)
        {
            if (unit != curUnit)
                CurUnit = unit;
        }

        /// <summary>
        /// The current mode decides which select path handles the chosen node.
        /// </summary>
        private void OnClickUnit(SkillNodeInfoUnit unit)
        {
            switch (CurMode)
            {
                case Mode.LevelUpReward:
                    SelectLevelUpReward(unit.SkillNode);break;
                case Mode.Purchase:
                    SelectPurchaseSkillNode(unit.SkillNode);break;
                case Mode.PassLevel:
                    SelectLevelPassReward(unit.SkillNode);break;
            }
        }

        /// <summary>
        /// The panel closes before PlayerManager applies the reward. The lobby opens only once both
        /// level-up and pass-level chances are zero; otherwise nothing more happens here.
        /// </summary>
        private void SelectLevelUpReward(SkillNode skillNode)
        {
            CloseUI();
            PlayerManager.I.SelectLevelUpReward(skillNode);
            if (Player.LevelUpSkillNodeSelectChance == 0 && Player.PassLevelSkillNodeSelectChance == 0)
            {
                var ui = UIManager.Instance.ShowUIContent<UILobby>("UILobby", UILayerType.General);
                ui.ShowUI();
            }
        }
        
        /// <summary>
        /// Purchase only closes and applies; it never opens the lobby.
        /// </summary>
        private void SelectPurchaseSkillNode(SkillNode skillNode)
        {
            CloseUI();
            PlayerManager.I.SelectPurchaseSkillNode(skillNode);
        }

        private void SelectLevelPassReward(SkillNode skillNode)
        {
            CloseUI();
            PlayerManager.I.SelectPassLevelReward(skillNode);
            if (Player.LevelUpSkillNodeSelectChance == 0 && Player.PassLevelSkillNodeSelectChance == 0)
            {
                var ui = UIManager.Instance.ShowUIContent<UILobby>("UILobby", UILayerType.General);
                ui.ShowUI();
            }
        }

        /// <summary>
        /// The forbid check runs before any PlayerManager reroll call. Its tip text is shown as
        /// written, not localized.
        /// </summary>
        private void OnClickRerollBtn()
        {
            if (Player.FobidRollNode)
            {
                this.ShowGeneralTip("角色限制无法刷新");
                return;
            }
            switch (CurMode)
            {
                case Mode.LevelUpReward:
                    RerollLevelUpReward();break;
                case Mode.Purchase:
                    RerollPurchase();break;
                case Mode.PassLevel:
                    RerollPassLevelReward();break;
            }
        }

        /// <summary>
        /// PlayerManager returns success plus the new nodes or an error string. On success the roll
        /// count rises and the panel redraws in the same mode. On failure the "lackofcell" code
        /// maps to a localized tip, and any other error is shown as returned.
        /// </summary>
        private void RerollLevelUpReward()
        {
            if (PlayerManager.I.RerollLevelUpReward(out var nodes, out var err))
            {
                Player.CurLevelRollCount += 1;
                ShowUI(nodes, CurMode);
            }
            else
            {
                var msg = err == "lackofcell" ? "细胞不足提示".Localize() : err;
                this.ShowGeneralTip(msg);
            }
        }

        /// <summary>
        /// Same success and failure handling as RerollLevelUpReward, using the purchase reroll.
        /// </summary>
        private void RerollPurchase()
        {
            if (PlayerManager.I.RerollPurchaseSkillNode(out var nodes, out var err))
            {
                Player.CurLevelRollCount += 1;
                ShowUI(nodes, CurMode);
            }
            else
            {
                var msg = err == "lackofcell" ? "细胞不足提示".Localize() : err;
                this.ShowGeneralTip(msg);
            }
        }

        /// <summary>
        /// Same success and failure handling as RerollLevelUpReward, using the pass-level reroll.
        /// </summary>
        private void RerollPassLevelReward()
        {
            if (PlayerManager.I.RerollPassLevelReward(out var nodes, out var err))
            {
                Player.CurLevelRollCount += 1;
                ShowUI(nodes, CurMode);
            }
            else
            {
                var msg = err == "lackofcell" ? "细胞不足提示".Localize() : err;
                this.ShowGeneralTip(msg);
            }
        }

        /// <summary>
        /// Stored through GameDataManager, so the detail setting outlives this panel.
        /// </summary>
        private bool ShowDetail
        {
            get => GameDataManager.Instance.GetInfoDetail();
            set => GameDataManager.Instance.SetInfoDetail(value);
        }
        private void OnClickDetailBtn()
        {
            ShowDetail = !ShowDetail;
        }

        /// <summary>
        /// Only left and right are handled; vertical movement comes through the MoveUp/MoveDown
        /// hotkeys and the right stick.
        /// </summary>
        private void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Left:
                    OnClickLeftBtn();break;
                case InputDirection.Right:
                    OnClickRightBtn();break;
            }
        }

        /// <summary>
        /// A dead zone of ±0.5 on y. For example, y = 0.8 sets movedown to false, so Update scrolls
        /// by -1 each frame; inside the zone both flags are released and scrolling stops.
        /// </summary>
        private void OnRightStickMovePersistent(Vector2 v2)
        {
            if (v2.y > 0.5f)
                OnClickMoveUp(true);
            else if (v2.y < -0.5f)
                OnClickMoveDown(true);
            else
            {
                OnClickMoveUp(false);
                OnClickMoveDown(false);
            }
        }

        /// <summary>
        /// Wraps using the node count, so hidden units are skipped: with 3 nodes and CurIndex 0,
        /// (0+3-1)%3 = 2 selects the last visible unit.
        /// </summary>
        private void OnClickLeftBtn()
        {
            CurUnit = SkillNodeInfoUnits[(CurIndex+CurNodes.Length-1) % CurNodes.Length];
        }
        /// <summary>
        /// With 3 nodes and CurIndex 2, (2+1)%3 = 0 wraps back to the first unit.
        /// </summary>
        private void OnClickRightBtn()
        {
            CurUnit = SkillNodeInfoUnits[(CurIndex+1) % CurNodes.Length];
        }

        /// <summary>
        /// Tri-state scroll flag: true is down, false is up, and null is no scrolling.
        /// </summary>
        private bool? movedown;
        /// <summary>
        /// Releasing down clears the flag only if it still says down, so a held up direction is not
        /// cancelled.
        /// </summary>
        private void OnClickMoveDown(bool b)
        {
            if (b)
                movedown = true;
            else if (movedown.HasValue && movedown.Value)
                movedown = null;
        }
        
        /// <summary>
        /// Mirror of OnClickMoveDown; releasing up clears the flag only if it still says up.
        /// </summary>
        private void OnClickMoveUp(bool b)
        {
            if (b)
                movedown = false;
            else if (movedown.HasValue && !movedown.Value)
                movedown = null;
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated -= ShowCellNum;
        }
    }

}
