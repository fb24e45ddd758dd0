using System;
using System.Collections.Generic;
using Dradavio;
using UnityEngine;

namespace AnimationDradavio
{
    /// <summary>
    /// Keeps one animation machine per token (an actor or organ UID) and turns state requests into
    /// EntityStates on it. Every state start and end is reported through StatesChange.
    /// </summary>
    public class AnimationStatesManager
    {
        private static AnimationStatesManager _ins;

        public static AnimationStatesManager Ins
        {
            get
            {
                if (_ins == null)
                {
                    _ins = new AnimationStatesManager();
                }
                return _ins;
            }
        }

        private readonly Dictionary<string, AnimationBaseMachine> machines = new Dictionary<string, AnimationBaseMachine>();

        /// <summary>
        /// (state id, Start or End, token).
        /// </summary>
        public event Action<string, AnimationStatesStates, string> StatesChange;

        /// <summary>
        /// Reuses the machine already on the object (pooled objects keep theirs) or adds one, and
        /// binds it to the token; a machine already bound to the token is replaced.
        /// </summary>
        public TMachine CreatMachine<TMachine>(string token, GameObject obj) where TMachine : AnimationBaseMachine
        {
            var machine = obj.GetComponent<TMachine>();
            if (machine == null)
            {
                machine = obj.AddComponent<TMachine>();
            }
            machine.Add();
            machine.Token = token;
            machines[token] = machine;
            return machine;
        }

        public void RemoveMachie(string token)
        {
            if (!machines.TryGetValue(token, out var machine))
            {
                return;
            }
            machines.Remove(token);
            if (machine != null)
            {
                machine.Remove();
            }
        }

        /// <summary>
        /// Plays a state and returns it, or null when the token has no live machine. length 0 means
        /// the clip's own length, a negative length loops, a positive one is in seconds. The facing
        /// is taken from the Direction flag, else kept from the current state.
        /// </summary>
        public EntityState SetMachineState(string token, string stateName, Dictionary<string, object> addFlag, float length = 0)
        {
            var machine = GetMachine(token);
            if (machine == null)
            {
                return null;
            }

            var old = machine.CurState;
            // Idle is asked for on every physics step while a unit stands; it does not cut a
            // one-shot state still playing (born, hurt, death), which then reports its end.
            if (stateName == AnimationStateName.Idle && old != null && !old.Ended && old.Length >= 0)
            {
                return old;
            }
            string direction = old != null ? old.Direction : null;
            machine.AddFlag.Clear();
            if (addFlag != null)
            {
                foreach (var pair in addFlag)
                {
                    machine.AddFlag[pair.Key] = pair.Value;
                }
                if (addFlag.TryGetValue(AnimationStateAddFlag.Direction, out var dir) && dir is string d)
                {
                    direction = d;
                }
                if (length == 0 && addFlag.TryGetValue(AnimationStateAddFlag.StateLenth, out var len) && len != null)
                {
                    length = Convert.ToSingle(len);
                }
            }
            if (length == 0)
            {
                length = machine.GetAnimationLenth(stateName);
            }

            var state = new EntityState(machine, stateName, stateName, direction, length, ended => OnStateEnd(machine, ended));
            if (old != null)
            {
                machine.StopStateAnimation(old);
            }
            machine.CurState = state;
            // A machine paused for some reason stays paused; its Restart resumes the new state.
            if (old != null && old.Paused)
            {
                state.Pause();
            }
            machine.PlayStateAnimation(state);
            StatesChange?.Invoke(stateName, AnimationStatesStates.Start, token);
            SingletonObj<EventHub>.I.NotifyPlayActorStateAni(token, state);
            return state;
        }

        /// <summary>
        /// Steers the move animation: a non-zero vector plays Move facing that way (from Idle, Move
        /// or an ended state only, so attacks and the like are not cut), a zero vector changes
        /// nothing. A teleport only turns the sprite.
        /// </summary>
        public void ActorMove(string token, Vector3 moveDir, bool teleport)
        {
            var machine = GetMachine(token);
            if (machine == null)
            {
                return;
            }
            machine.DoFlip(moveDir);
            if (teleport || (moveDir.x == 0 && moveDir.y == 0))
            {
                return;
            }
            var cur = machine.CurState;
            string direction = ToDirection(moveDir);
            if (cur != null && !cur.Ended)
            {
                if (cur.Name == AnimationStateName.Move && cur.Direction == direction)
                {
                    return;
                }
                if (cur.Name != AnimationStateName.Move && cur.Name != AnimationStateName.Idle)
                {
                    return;
                }
            }
            SetMachineState(token, AnimationStateName.Move, new Dictionary<string, object>()
            {
                { AnimationStateAddFlag.Direction, direction }
            }, -1f);
        }

        public void ActorAttack(string token)
        {
            SetMachineState(token, AnimationStateName.Attack, null, 0f);
        }

        public EntityState GetCurState(string token)
        {
            var machine = GetMachine(token);
            return machine != null ? machine.CurState : null;
        }

        /// <summary>
        /// Plays the current state's animation again from its start, e.g. after the animator's
        /// clips were swapped; the state's clock is not reset.
        /// </summary>
        public void ResetCurStateAni(string token)
        {
            var machine = GetMachine(token);
            if (machine == null || machine.CurState == null)
            {
                return;
            }
            machine.PlayAnimation(machine.CurState.AniName);
        }

        private AnimationBaseMachine GetMachine(string token)
        {
            if (token == null || !machines.TryGetValue(token, out var machine))
            {
                return null;
            }
            if (machine == null || machine.remove)
            {
                return null;
            }
            return machine;
        }

        /// <summary>
        /// Only the current state of a live machine reports its end; a state already replaced ends
        /// silently.
        /// </summary>
        private void OnStateEnd(AnimationBaseMachine machine, EntityState state)
        {
            if (machine == null || machine.remove || machine.CurState != state)
            {
                return;
            }
            StatesChange?.Invoke(state.Name, AnimationStatesStates.End, machine.Token);
        }

        /// <summary>
        /// Horizontal moves face left or right; vertical ones face away (Front) when going up and
        /// toward the camera (Back) when going down.
        /// </summary>
        private static string ToDirection(Vector3 v)
        {
            if (Math.Abs(v.x) >= Math.Abs(v.y))
            {
                return v.x > 0 ? AnimationDirection.Right : AnimationDirection.Left;
            }
            return v.y > 0 ? AnimationDirection.Front : AnimationDirection.Back;
        }
    }
}
