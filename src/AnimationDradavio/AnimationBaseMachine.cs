/*
 * Base for animation state machines that advance an EntityState each update and pause it when the
 * game freezes. Awake registers the component for updates and subscribes OnGameFreeze before
 * calling the subclass Init; OnDestroy undoes both. Pausing is counted by reason strings: the
 * first reason pauses CurState and raises a freeze notification, and removing the last one
 * restarts it. A machine whose AddFlag holds the IgnoreFreeze key skips the system pause and
 * drives itself from Unity's Update while the game is frozen. Remove and Add mark the machine
 * inactive or reset it for reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dradavio;


namespace AnimationDradavio
{
    public abstract class AnimationBaseMachine : MonoBehaviour, IUpdate
    {
        /// <summary>
        /// Set by Remove and cleared by Add; while true, freeze handling, state playback and
        /// OnUpdate do nothing.
        /// </summary>
        public bool remove = false;
        public List<string> ClipNames = new List<string>();
        public Dictionary<string, EntityState> States = new Dictionary<string, EntityState>();
        public Dictionary<string, object> AddFlag = new Dictionary<string, object>();
        /// <summary>
        /// Active pause reasons; CurState stays paused while this set is non-empty, and a repeated
        /// reason counts once.
        /// </summary>
        HashSet<string> pauseReason = new();

        public bool IsIgnoreFreeze => AddFlag != null && AddFlag.ContainsKey(AnimationStateAddFlag.IgnoreFreeze);
        /// <summary>
        /// True while this machine advances itself through Update during a freeze; cleared when the
        /// freeze ends or the machine is reset.
        /// </summary>
        bool IgnoreFreezeSwitch = false;
        public abstract float Speed { get; set; }
        public void Awake()
        {
            this.RegUpdate(true);
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            Init();
        }
        public void OnGameFreeze(bool obj)
        {
            if (remove) { return; }
            if (obj)
            {
                if (AddFlag != null)
                {
                    if (AddFlag.ContainsKey(AnimationStateAddFlag.IgnoreFreeze))
                    {
                        // A freeze on an IgnoreFreeze machine turns on self-driving instead of
                        // recording the system pause.
                        IgnoreFreezeSwitch = true;
                        return;
                    }
                }
                Puase("system");
            }
            else
            {
                Restart("system");
            }
            // Reached on unfreeze and after a normal freeze, so self-driving mode ends in both
            // cases.
            IgnoreFreezeSwitch = false;
        }
        public void Puase(string reason)
        {
            // With no current state nothing is recorded, so a reason given now will not hold a
            // later state paused.
            if (CurState == null)
            {
                return;
            }
            if (pauseReason.Contains(reason))
            {
                return;
            }
            pauseReason.Add(reason);
            // Example: pausing with "system" and then "ui" pauses the state once; Restart("ui")
            // leaves it paused until "system" is also removed.
            if (pauseReason.Count > 1)
            {
                return;
            }
            CurState.Pause();
            SingletonObj<EventHub>.I.NotifyOnAnimationFreeze(Token, true);
        }
        public virtual void Remove()
        {
            States.Clear();
            pauseReason.Clear();
            IgnoreFreezeSwitch = false;
            remove = true;
        }
        public virtual void Add()
        {
            IgnoreFreezeSwitch = false;
            remove = false;
            // Clearing the flags also makes IsIgnoreFreeze false until new flags are added.
            CurState = null;
            AddFlag?.Clear();
        }
        public void Restart(string reason)
        {
            if (CurState == null)
            {
                return;
            }
            pauseReason.Remove(reason);
            if (pauseReason.Count > 0)
            {
                return;
            }
            // Removing a reason that was never added still reaches this point when the set is
            // empty, so the state is restarted and the notification sent again.
            CurState.Restart("system");
            SingletonObj<EventHub>.I.NotifyOnAnimationFreeze(Token, false);
        }
        private void Update()
        {
            if (IgnoreFreezeSwitch)
            {
                // The state is advanced here only while GameDriver reports a frozen clock.
                if (GameDriver.I.TimeFreeze)
                {
                    OnUpdate(Time.deltaTime);
                }
            }
        }

        public virtual Transform Transform { get; set; }
        public string Token { get; set; }
        public virtual EntityState CurState { get; set; }
        public virtual EntityState NextState { get; set; }

        public void OnDestroy()
        {
            this.RegUpdate(false);
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
        }
        public abstract void Init();
        public abstract void PlayAnimation(string aniName, int layer = 0);
        public abstract void PlayCrossfade(string aniName, float crossFade, int layer = 0);
        public abstract float GetAnimationLenth(string aniName);
        public abstract void DoFlip(Vector3 vector);
        public abstract void Stop();
        public abstract void ExitAnimation(string aniName);
        public abstract void StopStateAnimation(EntityState state);
        public virtual void PlayStateAnimation(EntityState state)
        {
            if (remove)
            {
                return;
            }
            // The first playback on an IgnoreFreeze machine turns on self-driving and drops the
            // system pause reason.
            if (IsIgnoreFreeze && !IgnoreFreezeSwitch)
            {
                IgnoreFreezeSwitch = true;
                //恢复一次动画 不然会muscle there is no muscle set for the performance clip
                Restart("system");
            }

        }

        public void OnUpdate(float deltaTime)
        {
            if (remove)
            {
                return;
            }
            if (CurState != null)
                CurState.Update(deltaTime);
        }
    }
}
