/*
 * Plays the opening logo animation and, when its StartLogo state exits, closes itself and opens
 * the start-game menu.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
	public class UIStartAni : UIMain
	{
		[SerializeField] private Animator Ani;

		protected override void Awake() {
            base.Awake();

			// The callback fires on every state exit, so OnStateExit filters by state name.
			AnimatorStateBehaviour.Regist(Ani, AnimatorStateBehaviour.StateType.OnStateExit, OnStateExit);
		}

        public void ShowUI()
        {

        }

        private void OnStateExit(AnimatorStateInfo stateInfo, int layer) {
			if (stateInfo.IsName("StartLogo")) {
				CloseUI();
				UIManager.Instance.ShowUIContent<UIStartGame>(
					"UIStartGame",
					UILayerType.General,
					null).ShowUI();
			}
		}
	}

}
