/*
 * Runs a lab menu with two selection buttons, Cultivation and Difficulty, and highlights the one
 * matching the current mode. Button clicks and left/right hotkeys both go through the CurMode
 * setter, which updates both highlights. A button click sets the mode and then calls the confirm
 * handler in the same step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UILab : UIMain
    {
        /// <summary>
        /// Awake tags each button with its LabMode, and CurMode compares against that tag to decide
        /// highlighting.
        /// </summary>
        [SerializeField] private LabSelectionBtn CultivationBtn;
        [SerializeField] private LabSelectionBtn DifficultyBtn;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        
        protected override void Awake()
        {
            base.Awake();
            GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickBottomConfirm),
                                   (BottomBtnType.Return, OnClickBottomReturn));
            
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickBottomConfirm);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickBottomReturn);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, () => OnDirectionMove(Vector2.left));
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, () => OnDirectionMove(Vector2.right));

            CultivationBtn.SetMode(LabMode.Cultivation);
            CultivationBtn.Action_OnClickSelectionBtn = OnClickLabSelectionBtn;
            DifficultyBtn.SetMode(LabMode.Difficulty);
            DifficultyBtn.Action_OnClickSelectionBtn = OnClickLabSelectionBtn;
        }

        public enum LabMode
        {
            Cultivation,
            Difficulty,
            All,
        }


        private LabMode curMode;

        /// <summary>
        /// Highlights the button whose Mode equals the new value and unhighlights the other, so
        /// exactly one is lit whenever the value matches a button.
        /// </summary>
        private LabMode CurMode
        {
            get => curMode;
            set
            {
                curMode = value;
                Highlightable.Get(CultivationBtn).UpdateHighlight(CultivationBtn.Mode == curMode);
                Highlightable.Get(DifficultyBtn).UpdateHighlight(DifficultyBtn.Mode == curMode);
            }
        }

        /// <summary>
        /// Each time the menu is shown, the selection resets to Cultivation.
        /// </summary>
        public void ShowUI()
        {
            CurMode = LabMode.Cultivation;
        }


        private void OnDirectionMove(Vector2 v2)
        {
            var axisX = v2.x;
            if (axisX == 0)
            {
                return;
            }
            // Worked example: Cultivation (0) + 1 = 1 % 2 → Difficulty, and Difficulty (1) + 1 = 2
            // % 2 → Cultivation. Both directions add 1, so either key toggles between the two
            // modes, and arrow navigation never reaches All.
            CurMode = (LabMode)(((int)CurMode + (axisX > 0 ? 1 : 1)) % 2);
        }

        private void OnClickBottomConfirm()
        {
        }

        private void OnClickBottomReturn()
        {
            CloseUI();
        }

        /// <summary>
        /// A click selects the mode and confirms in one action.
        /// </summary>
        private void OnClickLabSelectionBtn(LabMode mode)
        {
            CurMode = mode;
            OnClickBottomConfirm();
        }
    }
}
