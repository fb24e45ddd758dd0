/*
 * An animator state behaviour whose state exit override only calls the base method, adding no
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UnselectStateMono : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }
}
