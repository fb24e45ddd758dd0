/*
 * When the death animation state exits, this tells the owning ActorEffectUnit it is done, and the
 * unit then releases itself to its pool.
 */
using UnityEngine;

namespace Dradavio
{
    public class ActorEffectDeathStateBehavior : ActorEffectStateBehavior
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            animator.GetComponentInParent<ActorEffectUnit>().EffectAniDone();
        }
    }
}
