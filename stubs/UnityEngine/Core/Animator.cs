// Stand-in for UnityEngine (Unity engine): Animator. Holds only what src/ calls.
// It keeps its parameters and plays its controller's placeholder states by name: each frame the
// current state's time advances (scaled by speed); at the end of its length it is left and its
// next state (if any) is entered; StateMachineBehaviours hear OnStateEnter/OnStateUpdate/OnStateExit.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        internal const string BaseLayerName = "Base Layer";

        [SerializeField]
        private RuntimeAnimatorController m_Controller;

        public float speed { get; set; } = 1f;

        // Runtime state (not copied by Instantiate).
        [NonSerialized] private RuntimeAnimatorController.State m_Current;
        [NonSerialized] private float m_StateTime;
        [NonSerialized] private bool m_CurrentEnded;
        [NonSerialized] private RuntimeAnimatorController.State m_Pending;
        [NonSerialized] private float m_PendingNormalizedTime;
        [NonSerialized] private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        [NonSerialized] private Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        [NonSerialized] private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        [NonSerialized] private HashSet<string> m_Triggers = new HashSet<string>();

        // Behaviour instances for this Animator, made from its controller's types.
        [NonSerialized] private RuntimeAnimatorController m_BehavioursFor;
        [NonSerialized] private List<StateMachineBehaviour> m_MachineBehaviours;
        [NonSerialized] private Dictionary<RuntimeAnimatorController.State, List<StateMachineBehaviour>> m_StateBehaviours;

        public Animator()
        {
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                if (ReferenceEquals(m_Controller, value))
                {
                    return;
                }
                m_Controller = value;
                m_BehavioursFor = null;
                m_Current = null;
                m_CurrentEnded = false;
                m_Pending = null;
                if (isActiveAndEnabled)
                {
                    EnterDefaultStateLater();
                }
            }
        }

        // ---- parameters

        public void SetTrigger(string name)
        {
            if (name != null)
            {
                m_Triggers.Add(name);
            }
        }

        public void ResetTrigger(string name)
        {
            if (name != null)
            {
                m_Triggers.Remove(name);
            }
        }

        /// <summary>
        /// Bool, float and int values are only stored, and no transition here reads them; in Unity,
        /// transition conditions can test them, and Unity warns about a name the controller lacks.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            m_Ints[name] = value;
        }

        // ---- states

        public static int StringToHash(string name)
        {
            return (int)Crc32(name ?? "");
        }

        /// <summary>Plays the named state from its start; takes effect at the Animator's next update.</summary>
        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        /// <summary>
        /// Plays the named state (layer ignored: one layer) from normalizedTime (negative infinity:
        /// from the start); takes effect at the Animator's next update, as in Unity.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            // As in Unity, an Animator that is not active and enabled ignores Play.
            if ((object)m_Controller == null || !isActiveAndEnabled)
            {
                return;
            }
            RuntimeAnimatorController.State s = m_Controller.FindState(stateName);
            // An unknown state name is dropped silently; Unity logs a warning that the state could
            // not be found.
            if (s == null)
            {
                return;
            }
            m_Pending = s;
            // Negative infinity becomes 0, so the state restarts from its start even when it is
            // already current; in Unity that default leaves a state that is already playing where
            // it is.
            m_PendingNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        /// <summary>Like Play: there is no blending here, so the named state simply starts at the next update.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is not used, so every index reads the one layer; in Unity each layer
            // answers with its own state.
            if (m_Current == null)
            {
                return new AnimatorStateInfo("", 0f, 0f);
            }
            return InfoOf(m_Current, m_StateTime);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (m_Current == null)
            {
                return new AnimatorClipInfo[0];
            }
            return new[] { new AnimatorClipInfo(m_Current.Clip, 1f) };
        }

        /// <summary>The first behaviour of type T made for this Animator, or null.</summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour b in AllBehaviours())
            {
                if (b is T t)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>All behaviours of type T made for this Animator (one per state that carries it).</summary>
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> result = new List<T>();
            foreach (StateMachineBehaviour b in AllBehaviours())
            {
                if (b is T t)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        /// <summary>Advances the Animator by deltaTime seconds (times speed) at once.</summary>
        public void Update(float deltaTime)
        {
            Tick(deltaTime * speed);
        }

        // ---- stand-in lifecycle

        internal override void StandInEnable()
        {
            m_Current = null;
            m_CurrentEnded = false;
            if (m_Pending == null)
            {
                EnterDefaultStateLater();
            }
        }

        internal override void StandInDisable()
        {
            // Unity resets an Animator that is disabled; the state is entered again on enable.
            m_Current = null;
            m_CurrentEnded = false;
            m_Pending = null;
            m_Triggers.Clear();
        }

        internal override void StandInFrame(float deltaTime)
        {
            Tick(deltaTime * speed);
        }

        private void EnterDefaultStateLater()
        {
            if ((object)m_Controller == null)
            {
                return;
            }
            List<RuntimeAnimatorController.State> states = m_Controller.EffectiveStates;
            if (states.Count > 0)
            {
                m_Pending = states[0];
                m_PendingNormalizedTime = 0f;
            }
        }

        private void Tick(float dt)
        {
            if ((object)m_Controller == null)
            {
                return;
            }
            if (m_Pending != null)
            {
                RuntimeAnimatorController.State target = m_Pending;
                float startTime = m_PendingNormalizedTime * target.Length;
                m_Pending = null;
                GoTo(target, startTime);
            }
            if (m_Current == null || m_CurrentEnded)
            {
                return;
            }

            // Trigger transitions (the state's own, then from any state).
            string triggered = FindTriggeredState();
            // A trigger switches state at once, with no exit time or blending, both of which
            // Unity's transitions can have.
            if (triggered != null)
            {
                RuntimeAnimatorController.State target = m_Controller.FindState(triggered);
                if (target != null)
                {
                    GoTo(target, 0f);
                    if (m_Current == null || m_CurrentEnded)
                    {
                        return;
                    }
                }
            }

            RuntimeAnimatorController.State updated = m_Current;
            Notify(m_Current, 2, InfoOf(m_Current, m_StateTime));
            if (updated != m_Current || m_Pending != null)
            {
                return;
            }

            if (dt < 0f)
            {
                dt = 0f;
            }
            m_StateTime += dt;
            for (int guard = 0; guard < 16 && m_Current != null && !m_CurrentEnded && !m_Current.Loop && m_Pending == null; guard++)
            {
                float length = m_Current.Length;
                if (m_StateTime < length)
                {
                    break;
                }
                RuntimeAnimatorController.State ended = m_Current;
                float overflow = m_StateTime - length;
                // Reaching the end counts as leaving the state here: behaviours get OnStateExit,
                // and with no next state they get no further OnStateUpdate. In Unity, a state with
                // no transition out stays current, its normalized time grows past 1, and
                // OnStateUpdate goes on each frame.
                m_CurrentEnded = true;
                Notify(ended, 1, InfoOf(ended, length <= 0f ? 1f : m_StateTime));
                if (m_Current != ended || m_Pending != null)
                {
                    // A behaviour played another state.
                    break;
                }
                // The next state comes from the controller's own Next link; in Unity, a state
                // moves on only through a transition, such as one with an exit time.
                RuntimeAnimatorController.State next = ended.Next == null ? null : m_Controller.FindState(ended.Next);
                if (next == null)
                {
                    break;
                }
                Enter(next, length > 0f ? overflow : 0f);
                if (next.Length <= 0f && ReferenceEquals(next, ended))
                {
                    break;
                }
            }
        }

        private string FindTriggeredState()
        {
            if (m_Triggers.Count == 0)
            {
                return null;
            }
            foreach (KeyValuePair<string, string> t in m_Current.TriggerTransitions)
            {
                if (m_Triggers.Remove(t.Key))
                {
                    return t.Value;
                }
            }
            return null;
        }

        /// <summary>Leaves the current state (if not already ended) and enters the target.</summary>
        private void GoTo(RuntimeAnimatorController.State target, float startTime)
        {
            if (m_Current != null && !m_CurrentEnded)
            {
                RuntimeAnimatorController.State old = m_Current;
                m_CurrentEnded = true;
                Notify(old, 1, InfoOf(old, m_StateTime));
                if (m_Current != old || m_Pending != null)
                {
                    return;
                }
            }
            Enter(target, startTime);
        }

        private void Enter(RuntimeAnimatorController.State state, float startTime)
        {
            m_Current = state;
            m_StateTime = startTime;
            m_CurrentEnded = false;
            Notify(state, 0, InfoOf(state, startTime));
        }

        private AnimatorStateInfo InfoOf(RuntimeAnimatorController.State s, float time)
        {
            float normalized = s.Length > 0f ? time / s.Length : (m_CurrentEnded ? 1f : 0f);
            return new AnimatorStateInfo(s.Name, s.Length, normalized);
        }

        /// <summary>kind 0 = enter, 1 = exit, 2 = update; to the machine's and the state's behaviours.</summary>
        private void Notify(RuntimeAnimatorController.State state, int kind, AnimatorStateInfo info)
        {
            EnsureBehaviours();
            List<StateMachineBehaviour> targets = new List<StateMachineBehaviour>(m_MachineBehaviours);
            List<StateMachineBehaviour> own;
            if (m_StateBehaviours.TryGetValue(state, out own))
            {
                targets.AddRange(own);
            }
            foreach (StateMachineBehaviour b in targets)
            {
                try
                {
                    switch (kind)
                    {
                        case 0: b.OnStateEnter(this, info, 0); break;
                        case 1: b.OnStateExit(this, info, 0); break;
                        default: b.OnStateUpdate(this, info, 0); break;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e, this);
                }
            }
        }

        private IEnumerable<StateMachineBehaviour> AllBehaviours()
        {
            EnsureBehaviours();
            List<StateMachineBehaviour> all = new List<StateMachineBehaviour>(m_MachineBehaviours);
            foreach (List<StateMachineBehaviour> list in m_StateBehaviours.Values)
            {
                all.AddRange(list);
            }
            return all;
        }

        private void EnsureBehaviours()
        {
            if (m_MachineBehaviours != null && ReferenceEquals(m_BehavioursFor, m_Controller))
            {
                return;
            }
            m_BehavioursFor = m_Controller;
            m_MachineBehaviours = new List<StateMachineBehaviour>();
            m_StateBehaviours = new Dictionary<RuntimeAnimatorController.State, List<StateMachineBehaviour>>();
            if ((object)m_Controller == null)
            {
                return;
            }
            foreach (Type t in m_Controller.EffectiveBehaviours)
            {
                StateMachineBehaviour b = MakeBehaviour(t);
                if (b != null)
                {
                    m_MachineBehaviours.Add(b);
                }
            }
            foreach (RuntimeAnimatorController.State s in m_Controller.EffectiveStates)
            {
                if (s.Behaviours.Count == 0)
                {
                    continue;
                }
                List<StateMachineBehaviour> list = new List<StateMachineBehaviour>();
                foreach (Type t in s.Behaviours)
                {
                    StateMachineBehaviour b = MakeBehaviour(t);
                    if (b != null)
                    {
                        list.Add(b);
                    }
                }
                m_StateBehaviours[s] = list;
            }
        }

        private static StateMachineBehaviour MakeBehaviour(Type t)
        {
            if (t == null || !typeof(StateMachineBehaviour).IsAssignableFrom(t) || t.IsAbstract)
            {
                return null;
            }
            try
            {
                return (StateMachineBehaviour)ScriptableObject.CreateInstance(t);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        private static uint[] s_CrcTable;

        private static uint Crc32(string s)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[i] = c;
                }
                s_CrcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
