/*
 * Shows the workshop operation hints that match a bitmask and switches keyboard and gamepad
 * variants to the current input mode. Awake collects every hint under ListTrans and subscribes to
 * input-mode changes, and OnDestroy unsubscribes. Show records the mask, reapplies the input mode
 * and toggles each hint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio{
	public class WorkshopOpTipPanel : UIContent{
		[SerializeField] private Transform ListTrans;
		[SerializeField] private Text GamepadRecycleText;
		[SerializeField] private Text KeyboardRecycleText;
		[SerializeField] private GameObject[] KeyboardObjs;
		[SerializeField] private GameObject[] GamepadObjs;
		private WorkshopOpTip[] OpTips;

		private InputMode CurInputMode;
		protected override void Awake() {
			base.Awake();
			// Passing true includes hints that start inactive, so Show can turn any of them on
			// later.
			OpTips = ListTrans.GetComponentsInChildren<WorkshopOpTip>(true);
			OnInputModeChangeTo(CustomInputManager.Instance.CurInputMode);
			SingletonObj<EventHub>.I.OnInputModeChangeTo += OnInputModeChangeTo;
		}

		public WorkshopOpTip.OpDefine CurOps { get; private set; }
		public void Show(WorkshopOpTip.OpDefine ops) {
			CurOps = ops;
			gameObject.SetActive(true);
			// Once active, so a mode change missed while hidden is applied now.
			OnInputModeChangeTo(CustomInputManager.Instance.CurInputMode);
			foreach (var tip in OpTips) {
				// Example: ops = GP_Confirm | GP_Return (2 | 4096); a tip defined as GP_Return
				// gives 4098 & 4096 != 0 and is shown.
				tip.gameObject.SetActive((ops & tip.GetOp) != 0);
			}
		}
		
		public void Hide() {
			gameObject.SetActive(false);
		}

		public void SetRecycleNum(int num) {
			// Both texts are set so the count is right whichever input mode is shown.
			GamepadRecycleText.text = num.ToString();
			KeyboardRecycleText.text = num.ToString();
		}

		private void OnInputModeChangeTo(InputMode mode) {
			// While hidden the change is ignored, including CurInputMode.
			if(!gameObject.activeInHierarchy) return;
			CurInputMode = mode;
			foreach (var obj in KeyboardObjs) 
				obj.SetActive(mode == InputMode.Keyboard);
			
			foreach (var obj in GamepadObjs) 
				obj.SetActive(mode == InputMode.Gamepad);
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			SingletonObj<EventHub>.I.OnInputModeChangeTo -= OnInputModeChangeTo;
		}
		
		public void StartFillAni(WorkshopOpTip.OpDefine type, float duration) {
			foreach (var tip in OpTips)
				if (tip.GetOp == type)
					if (tip is WorkshopOpTipWithFillAni ani)
						ani.StartFillAni(duration);
		}
		
		public void ClearFillAni(WorkshopOpTip.OpDefine type) {
			foreach (var tip in OpTips)
				if (tip.GetOp == type)
					if (tip is WorkshopOpTipWithFillAni ani)
						ani.ClearFillAni();
		}
	}
}
