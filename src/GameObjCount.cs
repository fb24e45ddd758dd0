/*
 * Pooled countdown timers attached to spawned buff, bullet, area, actor and beam objects. Each
 * entry in Counts pairs an interval node with time left. UpDate ticks every entry, rescales it
 * when the node's interval changes, and on reaching zero restarts it and calls Trigger. Each
 * subclass implements Trigger by raising its own EventHub report with reportNode, the interval
 * node, sender and MonoObj cast to its object type; effect nodes such as BuffEffectNode and
 * BeamEffectNode filter these reports by node. Release_Inside returns the timer to its own pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Dradavio
{
    /// <summary>
    /// GameObj计时器, event的触发时机相关
    /// </summary>
    public abstract class GameObjCount
    {
        /// <summary>
        /// The effect node named in every report; listeners drop reports whose node is not theirs.
        /// </summary>
        public SkillNode reportNode;
        public List<GameObjNodeCount> Counts = new List<GameObjNodeCount>();
        /// <summary>
        /// Owner passed to GetInterval and to every report. It must be set before AddInterNode,
        /// which reads the interval at once.
        /// </summary>
        public Actor sender;
        public MonoBehaviour MonoObj;



        public abstract void Trigger(SkillNode intervalNode);
        public abstract void Release_Inside();
        public void UpDate(float dt)
        {
            foreach (var i in Counts)
            {
                var node_interval = i.intervalNode.GetInterval(sender);
                if (i.interval != node_interval)
                {
                    // Rescaling keeps the same share of the period left: 2 seconds of a 4-second
                    // interval become 1 second when the interval drops to 2.
                    i.Count = i.Count / i.interval * node_interval;
                    i.interval = node_interval;
                }

                i.Count -= dt;
                if (i.Count <= 0)
                {
                    // Resets to a full interval without carrying the overshoot. With interval 1,
                    // Count 0.1 and dt 0.3, Count goes to -0.2, fires once, then restarts at 1.
                    i.Count = node_interval;
                    i.interval = node_interval;
                    this.Trigger(i.intervalNode);
                }
            }
        }

        public void AddInterNode(SkillNode node)
        {
            // Counters come from the shared GameObjNodeCount pool and go back to it in ClearCount.
            var new_count = ObjectPool<GameObjNodeCount>.I.Get();
            new_count.intervalNode = node;
            var node_interval = node.GetInterval(sender);
            new_count.Count = node_interval;
            new_count.interval = node_interval;
            Counts.Add(new_count);
        }

        public void ClearCount()
        {
            // Each counter goes back to the pool before it leaves the list; the loop reads the
            // first entry until none remain.
            while (Counts.Count > 0)
            {
                var count = Counts[0];
                ObjectPool<GameObjNodeCount>.I.Release(count);
                Counts.Remove(count);
            }
        }
    }


    /// <summary>
    /// BuffTime仅存在buff 设置技能的时候使用
    /// </summary>
    public class BuffWithTimeCount : GameObjCount, IPoolItem
    {
        public void OnGet()
        {

        }
        /// <summary>
        /// Resetting on release leaves a pooled timer with no counts, node or sender for its next
        /// user.
        /// </summary>
        public void OnRelease()
        {
            this.reportNode = null;
            this.ClearCount();
            this.sender = null;
        }
        public override void Trigger(SkillNode intervalNode)
        {
            // The as cast yields null when MonoObj is not an ActorEffectCtrl, and the report is
            // still sent.
            SingletonObj<EventHub>.I.NotifyOnGameobjectReportBuff(this.reportNode, intervalNode, this.sender, this.MonoObj as ActorEffectCtrl);
        }
        public override void Release_Inside()
        {
            ObjectPool<BuffWithTimeCount>.I.Release(this);
        }

        public class Pool : ObjectPool<BuffWithTimeCount>
        {
            protected override BuffWithTimeCount CreateNewOne()
            {
                return new BuffWithTimeCount();
            }
        }
    }

    /// <summary>
    ///  BulletTime仅存在Bullet 设置技能的时候使用
    /// </summary>
    public class BulletWithTimeCount : GameObjCount, IPoolItem
    {
        public void OnGet()
        {
        }
        public void OnRelease()
        {
            this.reportNode = null;
            this.ClearCount();
            this.sender = null;
        }
        public override void Trigger(SkillNode intervalNode)
        {
            SingletonObj<EventHub>.I.NotifyOnGameobjectReportBullet(this.reportNode, intervalNode, this.sender, this.MonoObj as BulletObj);
        }

        public override void Release_Inside()
        {
            ObjectPool<BulletWithTimeCount>.I.Release(this);
        }

        public class Pool : ObjectPool<BulletWithTimeCount>
        {
            protected override BulletWithTimeCount CreateNewOne()
            {
                return new BulletWithTimeCount();
            }
        }
    }


    /// <summary>
    /// AreaTime仅存在Area 设置技能的时候使用
    /// </summary>
    public class AreaWithTimeCount : GameObjCount, IPoolItem
    {
        public void OnGet()
        {

        }
        public void OnRelease()
        {
            this.reportNode = null;
            this.ClearCount();
            this.sender = null;
        }
        public override void Trigger(SkillNode intervalNode)
        {
            SingletonObj<EventHub>.I.NotifyOnGameobjectReportArea(this.reportNode, intervalNode, this.sender, this.MonoObj as AreaEffect);
        }
        public override void Release_Inside()
        {
            ObjectPool<AreaWithTimeCount>.I.Release(this);
        }
        public class Pool : ObjectPool<AreaWithTimeCount>
        {
            protected override AreaWithTimeCount CreateNewOne()
            {
                return new AreaWithTimeCount();
            }
        }
    }

    /// <summary>
    /// ActorTime仅存在Actor 设置技能的时候使用
    /// </summary>
    public class ActorWithTimeCount : GameObjCount, IPoolItem
    {
        public void OnGet()
        {
        }
        public void OnRelease()
        {
            this.reportNode = null;
            this.ClearCount();
            this.sender = null;
        }
        public override void Trigger(SkillNode intervalNode)
        {
            // Actor and beam reports are only sent while a map scene exists; buff, bullet and area
            // reports are sent regardless.
            if (MapSceneManager.CurMapScene != null)
            {
                SingletonObj<EventHub>.I.NotifyOnGameobjectReportActor(this.reportNode, intervalNode, this.sender, this.MonoObj as ActorObj);
            }
        }
        public override void Release_Inside()
        {
            ObjectPool<ActorWithTimeCount>.I.Release(this);
        }
        public class Pool : ObjectPool<ActorWithTimeCount>
        {
            protected override ActorWithTimeCount CreateNewOne()
            {
                return new ActorWithTimeCount();
            }
        }
    }

    /// <summary>
    /// BeamWithTimeCount仅存在Beam 设置技能的时候使用
    /// </summary>
    public class BeamWithTimeCount : GameObjCount, IPoolItem
    {
        public void OnGet()
        {
        }
        public void OnRelease()
        {
            this.reportNode = null;
            this.ClearCount();
            this.sender = null;
        }
        public override void Release_Inside()
        {
            ObjectPool<BeamWithTimeCount>.I.Release(this);
        }
        public override void Trigger(SkillNode intervalNode)
        {
            if (MapSceneManager.CurMapScene != null)
            {
                SingletonObj<EventHub>.I.NotifyOnGameobjectReportBeam(this.reportNode, intervalNode, this.sender, this.MonoObj as BeamObj);
            }
        }

        public class Pool : ObjectPool<BeamWithTimeCount>
        {
            protected override BeamWithTimeCount CreateNewOne()
            {
                return new BeamWithTimeCount();
            }
        }
    }
}
