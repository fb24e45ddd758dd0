/*
 * When the animator leaves the hit or destroy state, these behaviours return the effect to its
 * pool through End. Animators without the component are skipped.
 */
using Dradavio;
using UnityEngine;

/// <summary>
/// 子弹命中动画结束
/// </summary>
public class BulletAniHitStatBehaviour : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<BulletAniEffectControl>()?.End();
    }
}

/// <summary>
/// 子弹销毁动画结束
/// </summary>
public class BulletAniDestroyStatBehaviour : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<BulletAniEffectControl>()?.End();
    }
}
