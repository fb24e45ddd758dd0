/*
 * Pause menu: Awake wires each button's click handler, makes hovering a button under BtnsTrans
 * select it, chains those buttons for vertical navigation and binds hotkeys to the same handlers.
 * CurSelBtn is the shared state: Confirm invokes it and up/down moves start from it, so ShowUI has
 * to run first to point it at ContinueBtn and to record whether the menu opened during a battle.
 * Giving up and returning to the main screen both go through a confirm window, then branch on that
 * battle flag. Closing also restores BGM volume when the combat stage is showing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static HotkeyDefine;
using static Dradavio.SkillNode;
using static UnityEngine.UI.Navigation;

namespace Dradavio
{
    /// <summary>
    /// 游戏暂停界面
    /// </summary>
    public class UIPause : UIMain
    {
        [SerializeField] DradavioButton ContinueBtn;
        [SerializeField] DradavioButton GalleryBtn;
        [SerializeField] DradavioButton SettingBtn;
        [SerializeField] DradavioButton TutorialBtn;
        [SerializeField] DradavioButton GiveUpBtn;
        [SerializeField] DradavioButton ReturnToMainBtn;
        [SerializeField] Transform BtnsTrans;

        /// <summary>
        /// Highlighted button, set by ShowUI, pointer hover and TrySelBtn; it stays null until
        /// ShowUI runs, and Confirm and the move handlers dereference it.
        /// </summary>
        DradavioButton CurSelBtn;

        /// <summary>
        /// Stored by ShowUI and read only after confirmation, in GiveUpGame and ReturnToMain.
        /// </summary>
        bool InBattle;

        protected override void Awake()
        {
            base.Awake();
            ContinueBtn.AddClickOp(OnClickContinueBtn);
            GalleryBtn.AddClickOp(OnClickGalleryBtn);
            SettingBtn.AddClickOp(OnClickSettingBtn);
            TutorialBtn.AddClickOp(OnClickTutorialBtn);
            GiveUpBtn.AddClickOp(OnClickGiveUpBtn);
            ReturnToMainBtn.AddClickOp(OnClickReturnToMainBtn);

            // Children are collected in hierarchy order, and that order becomes the up/down chain
            // that OnMoveUpOp and OnMoveDownOp later read through navigation.selectOnUp and
            // selectOnDown.
            var btns = BtnsTrans.GetComponentsInChildren<DradavioButton>();
            foreach (var btn in btns)
            {
                btn.Action_OnPointerEnter = OnPointerEnter;
            }
            UIUtils.SetButtonLinearNavigation(Mode.Vertical, true, btns);

            // The direction input and the discrete MoveUp/MoveDown buttons lead to the same move
            // handlers, and Escape closes the menu just as Continue does.
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnMoveDownOp);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnMoveUpOp);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, ExcuteCurSelBtn);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI);
        }

        /// <summary>
        /// Keeps CurSelBtn and the EventSystem selection on the hovered button, so a later key or
        /// gamepad move continues from where the mouse is.
        /// </summary>
        void OnPointerEnter(DradavioButton btn, PointerEventData eventData)
        {
            if (btn != CurSelBtn)
            {
                CurSelBtn = btn;
                EventSystem.current.SetSelectedGameObject(CurSelBtn.gameObject);
            }
        }

        public void ShowUI(bool inBattle)
        {
            InBattle = inBattle;
            CurSelBtn = ContinueBtn;
            ContinueBtn.Select();
        }

        /// <summary>
        /// Left and Right are ignored because the buttons form a single vertical column.
        /// </summary>
        void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnMoveUpOp();
                    break;
                case InputDirection.Down:
                    OnMoveDownOp();
                    break;
            }
        }

        void OnMoveDownOp()
        {
            // If the navigation target is not a DradavioButton, the cast yields null and TrySelBtn
            // then dereferences it.
            TrySelBtn(CurSelBtn.navigation.selectOnDown as DradavioButton);
        }

        void OnMoveUpOp()
        {
            TrySelBtn(CurSelBtn.navigation.selectOnUp as DradavioButton);
        }

        /// <summary>
        /// With a gamepad the move always happens. Otherwise it is applied only when the pointer is
        /// not over a direct child of BtnsTrans, so a move does not take the selection away from a
        /// button the mouse is on.
        /// </summary>
        void TrySelBtn(DradavioButton btn)
        {
            if (CustomInputManager.Instance.CurInputMode == InputMode.Gamepad)
            {
                CurSelBtn = btn;
                EventSystem.current.SetSelectedGameObject(CurSelBtn.gameObject);
            }
            else
            {
                // 缺陷：在按钮之间时，鼠标也会被导航
                var curPointerObj = UIExt.GetCurrentPointerObj();
                if (curPointerObj == null || curPointerObj.transform.parent != BtnsTrans.transform)
                {
                    CurSelBtn = btn;
                    EventSystem.current.SetSelectedGameObject(CurSelBtn.gameObject);
                }
            }
        }

        /// <summary>
        /// Confirm fires the same onClick listeners as a mouse click, so both paths run one
        /// handler.
        /// </summary>
        void ExcuteCurSelBtn()
        {
            CurSelBtn.onClick.Invoke();
        }

        void OnClickContinueBtn()
        {
            CloseUI();
        }

        void OnClickGalleryBtn()
        {
            UIManager.Instance.ShowUIContent<UIGallery>("UIGallery", UILayerType.General).ShowUI();
        }

        void OnClickSettingBtn()
        {
            UIManager.Instance.ShowUIContent<UISetting>("UISetting", UILayerType.General).ShowUI();
        }

        void OnClickTutorialBtn()
        {
            UIManager.Instance.ShowUIContent<UITutorial>("UITutorial", UILayerType.General).ShowUI();
        }

        void OnClickGiveUpBtn()
        {
            UIManager.Instance.ShowUIContent<UIGeneralConfirmWindow>("UIGeneralConfirmWindow", UILayerType.General).ShowUI(
                "放弃游戏提示".Localize(),
                GiveUpGame
            );
        }

        /// <summary>
        /// All UI is hidden first. In battle the player is forced to die; outside battle a result
        /// is reported with the second flag set, and the first flag is true only in endless mode
        /// with at least 15 finished levels (15 gives true, 14 gives false).
        /// </summary>
        void GiveUpGame()
        {
            UIManager.Instance.HideAllUIContent();
            var player = Player.GetPlayer();
            if (InBattle)
            {
                ActorManager.I.ForceDie(player);
            }
            else
            {
                if (player.EndlessMode && player.CurFinishedLevelCount >= 15)
                {
                    EventHub.I.NotifyBattleResult(true, true);
                }
                else
                {
                    EventHub.I.NotifyBattleResult(false, true);
                }
            }
        }

        void OnClickReturnToMainBtn()
        {
            UIManager.Instance.ShowUIContent<UIGeneralConfirmWindow>("UIGeneralConfirmWindow", UILayerType.General).ShowUI(
                "返回主界面提示".Localize(),
                ReturnToMain
            );
        }

        void ReturnToMain()
        {
            // The battle-stop notice is sent only in battle, while the game-stop notice is always
            // sent after it.
            if (InBattle)
            {
                EventHub.I.NotifyManuallyStopBattle();
            }
            EventHub.I.NotifyManuallyStopGame();
            //返回主界面会保存进度，需要标记玩家.
            Player.SetPlayer(null);
            // Hiding everything before the start screen is shown keeps HideAllUIContent from
            // hiding the start screen it just opened.
            UIManager.Instance.HideAllUIContent();
            UIManager.Instance.ShowUIContent<UIStartGame>("UIStartGame", UILayerType.General).ShowUI();
        }

        public override void CloseUI()
        {
            base.CloseUI();

            // BGM volume is recovered only if the combat stage UI exists and is active in the
            // hierarchy.
            var uiCombatStage = UIManager.Instance.GetUIContent<UICombatStage>();
            if (uiCombatStage != null && uiCombatStage.gameObject.activeInHierarchy)
            {
                SoundManager.Instance.SetBgmVolumeRecover();
            }
        }
    }
}
