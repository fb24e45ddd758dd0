// Stand-in for UnityEngine (Unity engine): RuntimeAnimatorController and
// AnimatorOverrideController. Holds only what src/ calls, plus the internal state list the
// Animator stand-in plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A controller: its states and the StateMachineBehaviour types on them. There are no Unity
    /// controller assets here, so the lists are INTERNAL and filled by the Addressables stand-in from
    /// a JSON placeholder at the controller's address. A controller with no states plays nothing.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        /// <summary>One state of the placeholder controller (stand-in only).</summary>
        internal sealed class State
        {
            /// <summary>State name (Play / IsName); also the name of its clip.</summary>
            internal string Name;

            /// <summary>Seconds one play of the state takes (0: it ends on the frame it starts).</summary>
            internal float Length = 1f;

            /// <summary>
            /// The state entered when this one ends; null: none. Without Loop, the state is left at the
            /// end of its length either way (OnStateExit), then Next is entered (OnStateEnter) if set.
            /// </summary>
            internal string Next;

            /// <summary>True: the state plays on forever (no exit at the end; Next is not used).</summary>
            internal bool Loop;

            /// <summary>Trigger name -> state entered when that trigger is set while in this state.</summary>
            internal readonly Dictionary<string, string> TriggerTransitions = new Dictionary<string, string>();

            /// <summary>StateMachineBehaviour types on this state only.</summary>
            internal readonly List<Type> Behaviours = new List<Type>();

            internal AnimationClip m_Clip;

            internal AnimationClip Clip
            {
                get
                {
                    if ((object)m_Clip == null)
                    {
                        m_Clip = new AnimationClip(Name, Length);
                    }
                    m_Clip.m_Length = Length;
                    return m_Clip;
                }
            }
        }

        /// <summary>The states; the first is the default state, entered when the Animator is enabled.</summary>
        internal readonly List<State> States = new List<State>();

        /// <summary>StateMachineBehaviour types on the whole state machine: they hear every state.</summary>
        internal readonly List<Type> Behaviours = new List<Type>();

        /// <summary>Stand-in: adds a state (convenience for the Addressables stand-in and tests).</summary>
        internal State AddState(string name, float length, string next)
        {
            State s = new State();
            s.Name = name;
            s.Length = length;
            s.Next = next;
            States.Add(s);
            return s;
        }

        /// <summary>The states the Animator plays (an override controller may borrow its base's).</summary>
        internal virtual List<State> EffectiveStates
        {
            get { return States; }
        }

        internal virtual List<Type> EffectiveBehaviours
        {
            get { return Behaviours; }
        }

        internal State FindState(string name)
        {
            if (name == null)
            {
                return null;
            }
            List<State> states = EffectiveStates;
            for (int i = 0; i < states.Count; i++)
            {
                if (states[i].Name == name || Animator.BaseLayerName + "." + states[i].Name == name)
                {
                    return states[i];
                }
            }
            return null;
        }

        internal State FindStateByHash(int hash)
        {
            List<State> states = EffectiveStates;
            for (int i = 0; i < states.Count; i++)
            {
                if (Animator.StringToHash(states[i].Name) == hash || Animator.StringToHash(Animator.BaseLayerName + "." + states[i].Name) == hash)
                {
                    return states[i];
                }
            }
            return null;
        }

        /// <summary>One clip per state, named after it, with the state's length.</summary>
        public AnimationClip[] animationClips
        {
            get
            {
                List<State> states = EffectiveStates;
                AnimationClip[] clips = new AnimationClip[states.Count];
                for (int i = 0; i < states.Count; i++)
                {
                    clips[i] = states[i].Clip;
                }
                return clips;
            }
        }
    }

    /// <summary>
    /// An override controller. Its own placeholder states are played when it has any; otherwise those
    /// of its base controller. Each clip overrides itself (the placeholder has no separate originals).
    /// </summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        internal override List<State> EffectiveStates
        {
            get
            {
                if (States.Count == 0 && (object)runtimeAnimatorController != null && !ReferenceEquals(runtimeAnimatorController, this))
                {
                    return runtimeAnimatorController.EffectiveStates;
                }
                return States;
            }
        }

        internal override List<Type> EffectiveBehaviours
        {
            get
            {
                if (Behaviours.Count == 0 && (object)runtimeAnimatorController != null && !ReferenceEquals(runtimeAnimatorController, this))
                {
                    return runtimeAnimatorController.EffectiveBehaviours;
                }
                return Behaviours;
            }
        }

        public int overridesCount
        {
            get { return EffectiveStates.Count; }
        }

        /// <summary>Fills the list with (original, override) clip pairs: here each clip with itself.</summary>
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            if (overrides == null)
            {
                throw new ArgumentNullException(nameof(overrides));
            }
            overrides.Clear();
            foreach (AnimationClip clip in animationClips)
            {
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, clip));
            }
        }
    }
}
