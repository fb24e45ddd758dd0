/*
 * Animator state behaviour whose state-enter callback only calls the base implementation, adding
 * nothing of its own.
 */
using UnityEngine;

namespace Dradavio
{
    public class EmptyStateMono : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
        }
    }
}
