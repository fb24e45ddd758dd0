using System;
using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// A named finite state machine run by AIStateMachineManager: states are added by name, one is
    /// current, and each Run gives the current state the frame time. Switching runs the old state's
    /// exit and the new state's enter. Paused or destroyed machines do not run.
    /// </summary>
    public class StateMachine
    {
        private class State
        {
            public Action OnEnter;
            public Action<float> OnRun;
            public Action OnExit;
        }

        private readonly Dictionary<string, State> states = new Dictionary<string, State>();
        private State curState;

        public StateMachine(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string CurStateName { get; private set; }
        public bool Paused { get; private set; }
        public bool Destroyed { get; private set; }

        /// <summary>
        /// Adds or replaces a state. The first state added becomes current (its enter runs then).
        /// </summary>
        public StateMachine AddState(string name, Action<float> onRun, Action onEnter = null, Action onExit = null)
        {
            states[name] = new State { OnEnter = onEnter, OnRun = onRun, OnExit = onExit };
            if (curState == null)
            {
                SwitchTo(name);
            }
            return this;
        }

        /// <summary>
        /// Switching to the current state or an unknown one does nothing.
        /// </summary>
        public void SwitchTo(string name)
        {
            if (Destroyed || name == CurStateName || !states.TryGetValue(name, out var next))
            {
                return;
            }
            curState?.OnExit?.Invoke();
            curState = next;
            CurStateName = name;
            curState.OnEnter?.Invoke();
        }

        public void Run(float deltaTime)
        {
            if (Paused || Destroyed || curState == null)
            {
                return;
            }
            curState.OnRun?.Invoke(deltaTime);
        }

        public void Pause()
        {
            Paused = true;
        }

        public void Resume()
        {
            Paused = false;
        }

        /// <summary>
        /// Runs the current state's exit and drops every state; the machine stays inert.
        /// </summary>
        public void Destroy()
        {
            if (Destroyed)
            {
                return;
            }
            curState?.OnExit?.Invoke();
            curState = null;
            CurStateName = null;
            states.Clear();
            Destroyed = true;
        }
    }
}
