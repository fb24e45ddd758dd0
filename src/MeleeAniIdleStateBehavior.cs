/*
 * When the animator leaves the idle state, notifies the MeleeHitAnimationCtrl on its object or
 * parent. That ends the effect only when it has no death animation.
 */
using UnityEngine;

namespace Dradavio
{
    public class MeleeAniIdleStateBehavior : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            var a = animator.gameObject.GetComponent<MeleeHitAnimationCtrl>();
            if (a == null)
            {
                a = animator.transform.parent.GetComponent<MeleeHitAnimationCtrl>();
            }
            a.IdleEnd();
        }
    }
}
