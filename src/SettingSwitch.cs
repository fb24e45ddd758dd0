/*
 * Settings toggle with a normal look and a selected look, each an ImageSwitch. SetSwitch gives
 * both the same on or off state, so changing the selection with SetSel keeps the shown state.
 * Clicks on either button only invoke Action_OnClickBtn; the toggle never changes CurSwitch by
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class SettingSwitch : UIContent
    {
        [SerializeField]
        ImageSwitch ImageSwitch;
        [SerializeField]
        ImageSwitch SelImageSwitch;
        [SerializeField]
        private Button Btn;
        [SerializeField]
        private Button SelBtn;
        public System.Action Action_OnClickBtn;

        protected override void Awake()
        {
            base.Awake();
            Btn.AddClickOp(OnClickBtn);
            SelBtn.AddClickOp(OnClickBtn);
        }

        public bool CurSwitch { get; private set; }
        public void SetSwitch(bool b)
        {
            ImageSwitch.SetSwitch(b);
            SelImageSwitch.SetSwitch(b);

            CurSwitch = b;
        }

        public bool CurSel { get; private set; }
        public void SetSel(bool b)
        {
            // Only one of the two switches is active at a time, and which one depends on
            // selection.
            ImageSwitch.gameObject.SetActive(!b);
            SelImageSwitch.gameObject.SetActive(b);
            CurSel = b;
        }

        private void OnClickBtn()
        {
            Action_OnClickBtn?.Invoke();
        }
    }
}
