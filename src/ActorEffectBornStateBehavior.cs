/*
 * When an effect's born animation state exits, this switches the owning ActorEffectUnit to an idle
 * clip chosen by PlayRandomEffectAni.
 */
using UnityEngine;

namespace Dradavio
{
    public class ActorEffectBornStateBehavior : ActorEffectStateBehavior
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            animator.GetComponentInParent<ActorEffectUnit>().PlayRandomEffectAni(ActorEffectUnit.IdleAniName);
        }
    }
}
