using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Extension form of AnimatorStateBehaviour.Regist, which cannot live in that class because a
/// StateMachineBehaviour is not static.
/// </summary>
public static class AnimatorStateBehaviourExt
{
    public static void Regist(this Animator animator, AnimatorStateBehaviour.StateType type, UnityAction<AnimatorStateInfo, int> callback)
    {
        AnimatorStateBehaviour.Regist(animator, type, callback);
    }
}
