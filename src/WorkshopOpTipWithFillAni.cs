/*
 * Adds a radial fill to an operation hint that shows progress toward a timed action, such as a
 * long press.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace Dradavio{
	public class WorkshopOpTipWithFillAni : WorkshopOpTip{
		[SerializeField] private Image FillImg;
		private DG.Tweening.Tweener Tweener;
		public void StartFillAni(float duration) {
			// Starts partly filled; with a duration of 1.5 it starts at 0.5 / 2.0 = 0.25 and fills
			// linearly to 1 over 1.5 seconds.
			FillImg.fillAmount = 0.5f / (0.5f + duration);
			Tweener = FillImg.DOFillAmount(1, duration).SetEase(Ease.Linear);
			// Clearing the reference on completion means ClearFillAni kills only a tween that is
			// still running.
			Tweener.onComplete = () => Tweener = null;
		}

		public void ClearFillAni() {
			if (Tweener != null) {
				Tweener.Kill();
				Tweener = null;
			}
			FillImg.fillAmount = 0;
		}
	}
}
