/*
 * Gives actor buffs timed layers. Every AddBuffLayer call becomes one pooled SkillTaskDataWrap
 * that holds its layer count and a SkillTimeEX task id, and it is appended to WrapList. When a
 * task ends, DurationEndEffect drops that wrap, reduces layers by its count and returns the wrap
 * to the pool; OnRemoveTask drains all wraps the same way. Subclasses apply stats in AddLayer and
 * undo them in ReduceLayer(wrap), keeping per-batch amounts in the wrap's Value.
 */
using System;
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class ActorBuffWithTime : ActorBuff
    {
        protected float Interval;
        /// <summary>
        /// Each entry pairs a time task id with its batch. New batches are appended, so index 0 is
        /// the earliest still listed.
        /// </summary>
        protected List<(string, SkillTaskDataWrap)> WrapList = new List<(string, SkillTaskDataWrap)>();

        public ActorBuffWithTime(Actor actor) : base(actor)
        {

        }

       

        protected virtual void DurationEndEffect(SkillTaskDataWrap dataWrap)
        {
            // Only a wrap still in the list is reduced and released, so a wrap already drained by
            // OnRemoveTask is not handled twice.
            if (!WrapList.Remove( a=> a.Item2 == dataWrap))
                return;
            ReduceLayer(dataWrap);
  
            ObjectPool<SkillTaskDataWrap>.I.Release(dataWrap);
        }

        protected virtual void ReduceLayer(SkillTaskDataWrap dataWrap)
        {
            ReduceLayer(dataWrap.layer,dataWrap.taskID);
        }

        protected virtual void AddLayer( SkillTaskDataWrap dataWrap)
        {

        }

        protected virtual void IntervalTimeEndEffect(SkillTaskDataWrap dataWrap)
        {
            
        }


        protected override void AfterAddBuffLayerAct(int layer, float duration)
        {
            SkillTaskDataWrap dataWrap = ObjectPool<SkillTaskDataWrap>.I.Get();
            dataWrap.layer = layer;

            float bcAniLength = 0;
            CsvActorEffect actorEffect = CsvManager.Instance.GetActorEffect(CsvActorBuff.buff_effect);
            if (actorEffect != null)
            {
                bcAniLength = actorEffect.bornLenth + actorEffect.idleLenth;
            }

            string taskID = null;
            if (Interval > 0)
            {
                // A zero duration falls back to the buff effect's born plus idle length, for
                // example 0.5 + 1.5 = 2 s, or 0 when there is no effect row.
                taskID=  SkillTimeEX.AddTimeTask(this, duration == 0 ? bcAniLength : duration, ()=>DurationEndEffect(dataWrap), Interval,
                    () => IntervalTimeEndEffect(dataWrap));
            }
            else
            {
                taskID=SkillTimeEX.AddTimeTask(this, duration == 0 ? bcAniLength : duration, () => DurationEndEffect(dataWrap));
            }

            dataWrap.taskID = taskID;
            WrapList.Add((taskID, dataWrap));
            // The wrap is listed and its stats applied before the base fires the add-layer events.
            AddLayer(dataWrap);
            base.AfterAddBuffLayerAct(layer,duration);
        }
        
        /// <summary>
        /// Refreshes the oldest batches. For example, with batches [2, 3] and layer 1, the first
        /// batch drops to 1, its task resets and a new 1-layer batch is added. With layer 2, the
        /// first batch is reset and moved to the back, and the loop stops.
        /// </summary>
        public override void BuffLayerOverflow(int layer, float duration)
        {
            base.BuffLayerOverflow(layer, duration);
            var cl = 0;
            for (int i = 0; i < WrapList.Count; i++)
            {
                var t = layer - cl;
                if(t<=0)
                    break;
                var wrapinfo = WrapList[0];
                if (wrapinfo.Item2.layer > t)
                {
                    wrapinfo.Item2.layer -= t;
                    SkillTimeEX.ResetTask(this, wrapinfo.Item1);
                    AddBuffLayer(t,duration);
                    break;
                }
                WrapList.RemoveAt(0);
                SkillTimeEX.ResetTask(this, wrapinfo.Item1);
                WrapList.Add(wrapinfo);
                cl += wrapinfo.Item2.layer;

            }
        }

        public override void OnRemoveTask()
        {
            // Each call removes WrapList[0], so the loop ends once every batch is released.
            while (WrapList.Count>0)
            {
                DurationEndEffect(WrapList[0].Item2);
            }
            base.OnRemoveTask();
        }

        /// <summary>
        /// Returns the longest remaining time among the batch tasks, or 0 when there are no
        /// batches.
        /// </summary>
        public float GetBuffRemainTime()
        {
            float f = Single.MinValue;
            if (WrapList.Count == 0)
                return 0;
            foreach (var VARIABLE in WrapList)
            {
                float v = SkillTimeEX.CheckTaskRemainTime(this,VARIABLE.Item1);
                if (v > f)
                    f = v;
            }
            return f;
        }

        public void ChangeBuffTime(float duration)
        {
            if (WrapList.Count == 0)
                return;
            // Only the task of the oldest listed batch is changed.
            SkillTimeEX.ChangeTaskRemainTime(this,WrapList[0].Item1,duration);            
        }
    }

    public class SkillTaskDataWrap : IPoolItem
    {
        public string taskID;
        public int layer;
        public void OnGet()
        {
            
        }

        public void OnRelease()
        {
           
            taskID = null;
            // Clearing Value lets subclasses Add their keys again on a reused wrap without a
            // duplicate-key exception.
            layer = 0;
            Value.Clear();
        }

        public Dictionary<string, float> Value = new Dictionary<string, float>();

        public class Pool : ObjectPool<SkillTaskDataWrap>
        {
            protected override SkillTaskDataWrap CreateNewOne()
            {
                return new SkillTaskDataWrap();   
            }
        }
    }
}
