/*
 * Ends the bullet effect control on the animator's object, if one exists, when the attached
 * animation state exits.
 */
using UnityEngine;

namespace Dradavio
{
    public class BulletAniDeathStatBehaviour : StateMachineBehaviour
    {

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.GetComponent<BulletAniEffectControl>()?.End();
        }
    }
}
