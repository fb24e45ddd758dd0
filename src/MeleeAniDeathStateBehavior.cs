/*
 * When the animator leaves the death state, tells the MeleeHitAnimationCtrl on its object or
 * parent to end, which stops the animator and releases the effect.
 */
using UnityEngine;

namespace Dradavio
{
    public class MeleeAniDeathStateBehavior : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            var a = animator.gameObject.GetComponent<MeleeHitAnimationCtrl>();
            if (a == null)
            {
                a = animator.transform.parent.GetComponent<MeleeHitAnimationCtrl>();
            }
            a.DeathEnd();
        }
    }

}
