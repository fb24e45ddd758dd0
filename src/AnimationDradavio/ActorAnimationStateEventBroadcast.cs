/*
 * Routes Unity animation events to registered callbacks. Other code stores one Action per event
 * key with AddAction. The public methods, which animation clip events can call by name on this
 * component, each look up a fixed AnimationMotionEvent key and run the Action stored for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AnimationDradavio
{
    /// <summary>
    /// 动画时间 接收器
    /// 动画中添加事件后，动作状态机会执行相应逻辑
    /// </summary>
    public class ActorAnimationStateEventBroadcast : MonoBehaviour
    {
        Dictionary<string, Action> DictionaryAction = new Dictionary<string, Action>();

        /// <summary>
        /// 监听动作事件
        /// </summary>
        /// <param name="action"></param>
        /// <param name="eventKey"></param>
        public void AddAction(string eventKey, Action action)
        {
            // Indexer assignment replaces any earlier Action for the same key, so only the last
            // registration per key fires; delegates are not combined.
            DictionaryAction[eventKey] = action;
        }

        /// <summary>
        /// 触发动画事件
        /// </summary>
        /// <param name="key"></param>
        private void InVokeAction(string key)
        {
            // A key that was never registered is ignored silently, and so is a key stored with a
            // null Action.
            if (DictionaryAction.TryGetValue(key, out var action) && action != null)
            {
                action?.Invoke();
            }
        }

        /// <summary>
        /// 技能前摇结束
        /// </summary>
        public void SkillPreMotionEnd()
        {
            InVokeAction(AnimationMotionEvent.SkillPreMotionEnd);
        }

        /// <summary>
        /// 造成技能伤害
        /// </summary>
        public void NotifySkillCal()
        {
            InVokeAction(AnimationMotionEvent.NotifySkillCal);
        }

        public void EvokeFailUI()
        {
            InVokeAction(AnimationMotionEvent.NofityShowFailResult);
        }
    }
}
