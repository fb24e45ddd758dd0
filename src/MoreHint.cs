/*
 * Shows a hotkey tip while gamepad input is active, but only when WithR is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class MoreHint : MonoBehaviour
    {
        [SerializeField] private GameObject HotKeyTip;
        private bool WithR;
        private void Awake()
        {
            // Reflects WithR as it is at Awake. Afterwards Update changes the tip only while WithR
            // is true, so clearing WithR leaves the tip in its last state.
            HotKeyTip.gameObject.SetActive(WithR);
        }

        private void Update()
        {
            if (WithR)
            {
                HotKeyTip.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
            }
        }

        public void SetWithR(bool b)
        {
            WithR = b;
        }
    }
}
