/*
 * Slides a selectable unit sideways along a row with DOTween and drives its selected and
 * unselected triggers. SetAniParams must supply the view width before moving it. When the target
 * lies behind the direction of travel, the unit leaves through one edge, jumps to the opposite
 * edge and slides in to its target.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Dradavio
{
    public class SelVerticalUnit : UIContent
    {
        [SerializeField]
        protected Animator Ani;

        protected float nextX;
        protected Tweener curTween;
        protected float viewWidth;
        private bool curSelected;

        /// <summary>
        /// Full move time is 1 second; a wrap-around uses half of it for each stage.
        /// </summary>
        protected virtual float duration => 1.0f;

        public void SetAniParams(float width)
        {
            this.viewWidth = width;
        }

        private void MoveTo(float x, bool left)
        {
            if (curTween != null)
            {
                curTween.Kill();
            }
            // Example with viewWidth 800: moving left from x -200 to 200, the unit slides to -400
            // in 0.5 s, jumps to 400, then slides to 200 in 0.5 s.
            if ((left && transform.localPosition.x < x) || (!left && transform.localPosition.x > x))
            {
                curTween = transform.DOLocalMoveX(left ? -viewWidth / 2 : viewWidth / 2, duration / 2).SetEase(Ease.OutCirc);
                curTween.onComplete += () =>
                {
                    // The jump happens between the two tweens, so the unit reappears at the far
                    // edge before sliding in.
                    transform.localPosition = new Vector3(left ? viewWidth / 2 : -viewWidth / 2, 0);
                    curTween = transform.DOLocalMoveX(x, duration / 2).SetEase(Ease.OutCirc);
                    curTween.onComplete += () => { curTween = null; };
                };
            }
            else
            {
                curTween = transform.DOLocalMoveX(x, duration);
                curTween.onComplete += () => { curTween = null; };
            }
            nextX = x;
        }

        public void MoveLeftTo(float x)
        {
            MoveTo(x, true);
        }

        public void MoveRightTo(float x)
        {
            MoveTo(x, false);
        }

        public void SetPosition(float x)
        {
            transform.localPosition = new Vector3(x, 0);
        }

        /// <summary>
        /// "unselected" fires only if the unit was selected before.
        /// </summary>
        public void SetSelected(bool b)
        {
            if (b)
            {
                Ani.SetTrigger("selected");
            }
            else if (curSelected && !b)
            {
                Ani.SetTrigger("unselected");
            }

            curSelected = b;
        }
    }
}
