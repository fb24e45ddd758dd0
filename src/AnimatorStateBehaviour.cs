using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Put on the states (or the state machine) of an animator controller to let scripts hear their
/// enter and exit without a behaviour class of their own. The animator keeps one instance per
/// animator, so callbacks registered through one animator do not fire for another.
/// </summary>
public class AnimatorStateBehaviour : StateMachineBehaviour
{
    public enum StateType
    {
        OnStateEnter,
        OnStateExit,
    }

    private readonly Dictionary<StateType, UnityAction<AnimatorStateInfo, int>> callbacks = new Dictionary<StateType, UnityAction<AnimatorStateInfo, int>>();

    /// <summary>
    /// Adds the callback to every AnimatorStateBehaviour of the animator, so it runs for each state
    /// that carries one. Callbacks add up; registering twice runs twice. An animator whose
    /// controller has no such behaviour never calls back.
    /// </summary>
    public static void Regist(Animator animator, StateType type, UnityAction<AnimatorStateInfo, int> callback)
    {
        if (animator == null || callback == null)
        {
            return;
        }
        foreach (var behaviour in animator.GetBehaviours<AnimatorStateBehaviour>())
        {
            behaviour.Add(type, callback);
        }
    }

    private void Add(StateType type, UnityAction<AnimatorStateInfo, int> callback)
    {
        callbacks.TryGetValue(type, out var cur);
        callbacks[type] = cur + callback;
    }

    private void Raise(StateType type, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (callbacks.TryGetValue(type, out var callback))
        {
            callback?.Invoke(stateInfo, layerIndex);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        Raise(StateType.OnStateEnter, stateInfo, layerIndex);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        Raise(StateType.OnStateExit, stateInfo, layerIndex);
    }
}
