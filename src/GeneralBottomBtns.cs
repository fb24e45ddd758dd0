/*
 * Shows a set of bottom action buttons whose membership and click handlers are chosen by each call
 * to Show. Each button has three parts kept in step: the clickable Button, its GameObject and a
 * matching Pad object, which are hidden or shown together. Awake wires each Button once to a
 * private wrapper, and the wrapper runs whatever Action field Show last stored, so a screen
 * changes behaviour by calling Show again rather than touching listeners. Update swaps the
 * Keyboard and Controller groups each frame to match the current input mode, and SetGiveUpCellNum
 * writes one number into both groups' texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class GeneralBottomBtns : UIContent
    {
        /// <summary>
        /// Click targets, each wired once in Awake and never rewired, so what a click does comes
        /// only from the matching Action_OnClick field.
        /// </summary>
        [SerializeField] private Button DetailBtn;
        [SerializeField] private Button GiveUpBtn;
        [SerializeField] private Button ConfirmBtn;
        [SerializeField] private Button ReturnBtn;
        [SerializeField] private Button UpgradeBtn;
        [SerializeField] private Button InventoryBtn;
        [SerializeField] private Button SwitchBtn;
        [SerializeField] private Button PurchaseBtn;
        [SerializeField] private Button SkillNodeBtn;
        [SerializeField] private Button ContinueBtn;
        [SerializeField] private Button TrainSettingBtn;
        [SerializeField] private Button RetryBtn;
        [SerializeField] private Button ReserveBtn;
        [SerializeField] private Button CancelReserveBtn;
        [SerializeField] private Button ResetReserveBtn;
        [SerializeField] private Button ReturnToMainMenuBtn;
        [SerializeField] private Button SwitchInFunBtn;
        [SerializeField] private Button SkipUploadBtn;

        /// <summary>
        /// Objects that Show turns off and on to hide or reveal each button; TrainSettingObj is the
        /// one paired with TrainSettingBtn despite its shorter name.
        /// </summary>
        [SerializeField] private GameObject DetailBtnObj;
        [SerializeField] private GameObject GiveUpBtnObj;
        [SerializeField] private GameObject ConfirmBtnObj;
        [SerializeField] private GameObject ReturnBtnObj;
        [SerializeField] private GameObject UpgradeBtnObj;
        [SerializeField] private GameObject InventoryBtnObj;
        [SerializeField] private GameObject SwitchBtnObj;
        [SerializeField] private GameObject PurchaseBtnObj;
        [SerializeField] private GameObject SkillNodeBtnObj;
        [SerializeField] private GameObject ContinueBtnObj;
        [SerializeField] private GameObject TrainSettingObj;
        [SerializeField] private GameObject RetryBtnObj;
        [SerializeField] private GameObject ReserveBtnObj;
        [SerializeField] private GameObject CancelReserveBtnObj;
        [SerializeField] private GameObject ResetReserveBtnObj;
        [SerializeField] private GameObject ReturnToMainMenuBtnObj;
        [SerializeField] private GameObject SwitchInFunBtnObj;
        [SerializeField] private GameObject SkipUploadBtnObj;

        /// <summary>
        /// Pad counterparts switched in lockstep with the button objects above; Show hides every
        /// one and re-enables only those for the requested types.
        /// </summary>
        [SerializeField] private GameObject PadDetail;
        [SerializeField] private GameObject PadGiveUp;
        [SerializeField] private GameObject PadConfirm;
        [SerializeField] private GameObject PadReturn;
        [SerializeField] private GameObject PadUpgrade;
        [SerializeField] private GameObject PadInventory;
        [SerializeField] private GameObject PadSwitch;
        [SerializeField] private GameObject PadPurchase;
        [SerializeField] private GameObject PadSkillNode;
        [SerializeField] private GameObject PadContinue;
        [SerializeField] private GameObject PadTrainSetting;
        [SerializeField] private GameObject PadRetry;
        [SerializeField] private GameObject PadReserve;
        [SerializeField] private GameObject PadCancelReserve;
        [SerializeField] private GameObject PadResetReserve;
        [SerializeField] private GameObject PadReturnToMainMenu;
        [SerializeField] private GameObject PadSwitchInFun;
        [SerializeField] private GameObject PadSkipUpload;

        /// <summary>
        /// Active only while the input mode is Keyboard; KeyboardCellNumText receives the number
        /// from SetGiveUpCellNum.
        /// </summary>
        [SerializeField] private GameObject Keyboard;
        [SerializeField] private Text KeyboardCellNumText;

        /// <summary>
        /// Active only while the input mode is Gamepad; PadCellNumText receives the same number
        /// SetGiveUpCellNum writes to the keyboard text.
        /// </summary>
        [SerializeField] private GameObject Controller;
        [SerializeField] private Text PadCellNumText;

        /// <summary>
        /// Handlers stored by Show for the matching buttons. A null field makes the button do
        /// nothing on click, because each wrapper invokes its field with the null-conditional
        /// operator. Show clears all of them first, so a handler does not carry into a later call
        /// that leaves its type out.
        /// </summary>
        private Action Action_OnClickDetailBtn;
        private Action Action_OnClickGiveUpBtn;
        private Action Action_OnClickConfirmBtn;
        private Action Action_OnClickReturnBtn;
        private Action Action_OnClickUpgradeBtn;
        private Action Action_OnClickInventoryBtn;
        private Action Action_OnClickSwitchBtn;
        private Action Action_OnClickPurchaseBtn;
        private Action Action_OnClickSkillNodeBtn;
        private Action Action_OnClickContinueBtn;
        private Action Action_OnClickTrainSettingBtn;
        private Action Action_OnClickRetryBtn;
        private Action Action_OnClickReserveBtn;
        private Action Action_OnClickCancelReserveBtn;
        private Action Action_OnClickResetReserveBtn;
        private Action Action_OnClickReturnToMainMenuBtn;
        private Action Action_OnClickSwitchInFunBtn;
        private Action Action_OnClickSkipUploadBtn;

        protected override void Awake()
        {
            base.Awake();

            // Each button is bound here, once, to its private wrapper instead of to an Action
            // directly; because the wrappers read the Action fields at click time, Show can
            // replace handlers without removing or adding listeners.
            DetailBtn.AddClickOp(OnClickDetailBtn, true);
            GiveUpBtn.AddClickOp(OnClickGiveUpBtn, true);
            ConfirmBtn.AddClickOp(OnClickConfirmBtn, true);
            ReturnBtn.AddClickOp(OnClickReturnBtn, true);
            UpgradeBtn.AddClickOp(OnClickUpgradeBtn, true);
            InventoryBtn.AddClickOp(OnClickInventoryBtn, true);
            SwitchBtn.AddClickOp(OnClickSwitchBtn, true);
            PurchaseBtn.AddClickOp(OnClickPurchaseBtn, true);
            SkillNodeBtn.AddClickOp(OnClickSkillNodeBtn, true);
            ContinueBtn.AddClickOp(OnClickContinueBtn, true);
            TrainSettingBtn.AddClickOp(OnClickTrainSettingBtn, true);
            RetryBtn.AddClickOp(OnClickRetryBtn, true);
            ReserveBtn.AddClickOp(OnClickReserveBtn, true);
            CancelReserveBtn.AddClickOp(OnClickCancelReserveBtn, true);
            ResetReserveBtn.AddClickOp(OnClickResetReserveBtn, true);
            ReturnToMainMenuBtn.AddClickOp(OnClickReturnToMainMenuBtn, true);
            SwitchInFunBtn.AddClickOp(OnClickSwitchInFunBtn, true);
            SkipUploadBtn.AddClickOp(OnClickSkipUploadBtn, true);
        }


        /// <summary>
        /// Each wrapper forwards a click to the field Show assigned; if Show was not given that
        /// type, or was given it with a null action, the click does nothing. All eighteen wrappers
        /// below follow the same pattern.
        /// </summary>
        private void OnClickDetailBtn()
        {
            Action_OnClickDetailBtn?.Invoke();
        }

        private void OnClickGiveUpBtn()
        {
            Action_OnClickGiveUpBtn?.Invoke();
        }

        private void OnClickConfirmBtn()
        {
            Action_OnClickConfirmBtn?.Invoke();
        }

        private void OnClickReturnBtn()
        {
            Action_OnClickReturnBtn?.Invoke();
        }

        private void OnClickUpgradeBtn()
        {
            Action_OnClickUpgradeBtn?.Invoke();
        }

        private void OnClickInventoryBtn()
        {
            Action_OnClickInventoryBtn?.Invoke();
        }

        private void OnClickSwitchBtn()
        {
            Action_OnClickSwitchBtn?.Invoke();
        }

        private void OnClickPurchaseBtn()
        {
            Action_OnClickPurchaseBtn?.Invoke();
        }

        private void OnClickSkillNodeBtn()
        {
            Action_OnClickSkillNodeBtn?.Invoke();
        }

        private void OnClickContinueBtn()
        {
            Action_OnClickContinueBtn?.Invoke();
        }

        private void OnClickTrainSettingBtn()
        {
            Action_OnClickTrainSettingBtn?.Invoke();
        }

        private void OnClickRetryBtn()
        {
            Action_OnClickRetryBtn?.Invoke();
        }

        private void OnClickReserveBtn()
        {
            Action_OnClickReserveBtn?.Invoke();
        }

        private void OnClickCancelReserveBtn()
        {
            Action_OnClickCancelReserveBtn?.Invoke();
        }

        private void OnClickResetReserveBtn()
        {
            Action_OnClickResetReserveBtn?.Invoke();
        }

        private void OnClickReturnToMainMenuBtn()
        {
            Action_OnClickReturnToMainMenuBtn?.Invoke();
        }

        private void OnClickSwitchInFunBtn()
        {
            Action_OnClickSwitchInFunBtn?.Invoke();
        }

        private void OnClickSkipUploadBtn()
        {
            Action_OnClickSkipUploadBtn?.Invoke();
        }

        /// <summary>
        /// Runs every frame so the visible group follows input-mode changes without any event; a
        /// mode that is neither Keyboard nor Gamepad leaves both groups hidden.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            Keyboard.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            Controller.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
        }

        /// <summary>
        /// Replaces the whole button set in one call: every button and pad is hidden and every
        /// handler cleared, then each pair turns on one button and stores its action. Example:
        /// Show((BottomBtnType.Confirm, onOk), (BottomBtnType.Return, onBack)) leaves only Confirm
        /// and Return visible, with onOk and onBack as their handlers. Calling Show() with no pairs
        /// hides everything and leaves every click with no handler.
        /// </summary>
        public void Show(params (BottomBtnType, Action)[] ps)
        {
            // Hiding every button object first is what removes the buttons of the previous call,
            // since the loop below only turns things on.
            DetailBtnObj.SetActive(false);
            GiveUpBtnObj.SetActive(false);
            ConfirmBtnObj.SetActive(false);
            ReturnBtnObj.SetActive(false);
            UpgradeBtnObj.SetActive(false);
            InventoryBtnObj.SetActive(false);
            SwitchBtnObj.SetActive(false);
            PurchaseBtnObj.SetActive(false);
            SkillNodeBtnObj.SetActive(false);
            ContinueBtnObj.SetActive(false);
            TrainSettingObj.SetActive(false);
            RetryBtnObj.SetActive(false);
            ReserveBtnObj.SetActive(false);
            CancelReserveBtnObj.SetActive(false);
            ResetReserveBtnObj.SetActive(false);
            ReturnToMainMenuBtnObj.SetActive(false);
            SwitchInFunBtnObj.SetActive(false);
            SkipUploadBtnObj.SetActive(false);

            // Pads are reset alongside the buttons so a pad does not stay visible for a button
            // that is now hidden.
            PadDetail.SetActive(false);
            PadGiveUp.SetActive(false);
            PadConfirm.SetActive(false);
            PadReturn.SetActive(false);
            PadUpgrade.SetActive(false);
            PadInventory.SetActive(false);
            PadSwitch.SetActive(false);
            PadPurchase.SetActive(false);
            PadSkillNode.SetActive(false);
            PadContinue.SetActive(false);
            PadTrainSetting.SetActive(false);
            PadRetry.SetActive(false);
            PadReserve.SetActive(false);
            PadCancelReserve.SetActive(false);
            PadResetReserve.SetActive(false);
            PadReturnToMainMenu.SetActive(false);
            PadSwitchInFun.SetActive(false);
            PadSkipUpload.SetActive(false);

            // Each handler is nulled so nothing from an earlier call stays attached; only the
            // pairs in this call set new ones.
            Action_OnClickDetailBtn = null;
            Action_OnClickGiveUpBtn = null;
            Action_OnClickConfirmBtn = null;
            Action_OnClickReturnBtn = null;
            Action_OnClickUpgradeBtn = null;
            Action_OnClickInventoryBtn = null;
            Action_OnClickSwitchBtn = null;
            Action_OnClickPurchaseBtn = null;
            Action_OnClickSkillNodeBtn = null;
            Action_OnClickContinueBtn = null;
            Action_OnClickTrainSettingBtn = null;
            Action_OnClickRetryBtn = null;
            Action_OnClickReserveBtn = null;
            Action_OnClickCancelReserveBtn = null;
            Action_OnClickResetReserveBtn = null;
            Action_OnClickReturnToMainMenuBtn = null;
            Action_OnClickSwitchInFunBtn = null;
            Action_OnClickSkipUploadBtn = null;

            // Pairs are applied in order, so if the same type appears twice the later action
            // replaces the earlier one while the button simply stays on. A type with no case below
            // is ignored and shows nothing.
            foreach ((BottomBtnType type, Action action) in ps)
            {
                switch (type)
                {
                    // Each case turns on one button object and its pad and stores the action that
                    // the button's wrapper will run.
                    case BottomBtnType.Detail:
                        DetailBtnObj.SetActive(true);
                        PadDetail.SetActive(true);
                        Action_OnClickDetailBtn = action;
                        break;
                    case BottomBtnType.GiveUp:
                        GiveUpBtnObj.SetActive(true);
                        PadGiveUp.SetActive(true);
                        Action_OnClickGiveUpBtn = action;
                        break;
                    case BottomBtnType.Confirm:
                        ConfirmBtnObj.SetActive(true);
                        PadConfirm.SetActive(true);
                        Action_OnClickConfirmBtn = action;
                        break;
                    case BottomBtnType.Return:
                        ReturnBtnObj.SetActive(true);
                        PadReturn.SetActive(true);
                        Action_OnClickReturnBtn = action;
                        break;
                    case BottomBtnType.Upgrade:
                        UpgradeBtnObj.SetActive(true);
                        PadUpgrade.SetActive(true);
                        Action_OnClickUpgradeBtn = action;
                        break;
                    case BottomBtnType.Inventory:
                        InventoryBtnObj.SetActive(true);
                        PadInventory.SetActive(true);
                        Action_OnClickInventoryBtn = action;
                        break;
                    case BottomBtnType.Switch:
                        SwitchBtnObj.SetActive(true);
                        PadSwitch.SetActive(true);
                        Action_OnClickSwitchBtn = action;
                        break;
                    case BottomBtnType.Purchase:
                        PurchaseBtnObj.SetActive(true);
                        PadPurchase.SetActive(true);
                        Action_OnClickPurchaseBtn = action;
                        break;
                    case BottomBtnType.SkillNode:
                        SkillNodeBtnObj.SetActive(true);
                        PadSkillNode.SetActive(true);
                        Action_OnClickSkillNodeBtn = action;
                        break;
                    case BottomBtnType.Continue:
                        ContinueBtnObj.SetActive(true);
                        PadContinue.SetActive(true);
                        Action_OnClickContinueBtn = action;
                        break;
                    // TrainSetting drives TrainSettingObj, the object paired with TrainSettingBtn.
                    case BottomBtnType.TrainSetting:
                        TrainSettingObj.SetActive(true);
                        PadTrainSetting.SetActive(true);
                        Action_OnClickTrainSettingBtn = action;
                        break;
                    case BottomBtnType.Retry:
                        RetryBtnObj.SetActive(true);
                        PadRetry.SetActive(true);
                        Action_OnClickRetryBtn = action;
                        break;
                    case BottomBtnType.Reserve:
                        ReserveBtnObj.SetActive(true);
                        PadReserve.SetActive(true);
                        Action_OnClickReserveBtn = action;
                        break;
                    case BottomBtnType.CancelReserve:
                        CancelReserveBtnObj.SetActive(true);
                        PadCancelReserve.SetActive(true);
                        Action_OnClickCancelReserveBtn = action;
                        break;
                    // The enum value is named Reset, but it drives the ResetReserve button, pad
                    // and handler.
                    case BottomBtnType.Reset:
                        ResetReserveBtnObj.SetActive(true);
                        PadResetReserve.SetActive(true);
                        Action_OnClickResetReserveBtn = action;
                        break;
                    case BottomBtnType.ReturnToMainMenu:
                        ReturnToMainMenuBtnObj.SetActive(true);
                        PadReturnToMainMenu.SetActive(true);
                        Action_OnClickReturnToMainMenuBtn = action;
                        break;
                    case BottomBtnType.SwitchInFun:
                        SwitchInFunBtnObj.SetActive(true);
                        PadSwitchInFun.SetActive(true);
                        Action_OnClickSwitchInFunBtn = action;
                        break;
                    case BottomBtnType.SkipUpload:
                        SkipUploadBtnObj.SetActive(true);
                        PadSkipUpload.SetActive(true);
                        Action_OnClickSkipUploadBtn = action;
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the same value to both texts so the number is right whichever of Keyboard or
        /// Controller is active; for num = 3 both show "3", and a negative value keeps its sign,
        /// e.g. "-1".
        /// </summary>
        public void SetGiveUpCellNum(int num)
        {
            KeyboardCellNumText.text = num.ToString();
            PadCellNumText.text = num.ToString();
        }
    }
}
