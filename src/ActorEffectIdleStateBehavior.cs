/*
 * Times how long the idle state has run. On exit it asks the owning unit for a new idle clip and
 * position, but only when enough of the clip has played.
 */
using UnityEngine;

namespace Dradavio
{
    public class ActorEffectIdleStateBehavior : ActorEffectStateBehavior
    {
        /// <summary>
        /// Seconds spent in the state, reset on entry and summed from Time.deltaTime.
        /// </summary>
        private float count;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            // The half-length guard ignores early exits. For example, with a 2 s clip, an exit
            // after 0.6 s does nothing, while an exit after 1 s or more calls IdleEnd.
            if (count >= stateInfo.length / 2)
            {
                animator.GetComponentInParent<ActorEffectUnit>().IdleEnd();
            }
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            count = 0;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            count += Time.deltaTime;
            base.OnStateUpdate(animator, stateInfo, layerIndex);
        }
    }
}
