using UnityEngine;

namespace Dradavio
{
    public class ActorEffectReleaseStateBehavior : ActorEffectStateBehavior
    {
        private float count;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            // The release flag is cleared here only after half the clip played; the unit's
            // pool release clears it too, so a reused unit cycles its idle again.
            if (count >= stateInfo.length / 2)
            {
                animator.GetComponentInParent<ActorEffectUnit>().AniReleaseExit();
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            count += Time.deltaTime;
            base.OnStateUpdate(animator, stateInfo, layerIndex);
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            count = 0;
            var actoreffctUnit = animator.GetComponentInParent<ActorEffectUnit>();
            // While release plays, the unit ignores idle endings so it does not jump to a new idle
            // position mid release.
            actoreffctUnit.ReleaseAniEnter();
        }
    }
}
