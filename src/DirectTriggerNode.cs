/*
 * Runs child effects on the player or on the actors summoned by this node's parent, in one of two
 * ways. In keep-safe mode (entry 2), each monitored actor has a countdown that starts at
 * KeepSafeTime and is restored whenever the actor takes damage. If the countdown runs out, the
 * effects fire on that actor and the countdown restarts. Otherwise the node fires on Death or Hurt
 * events, depending on the configured event. Actors are never added to or removed from the monitor
 * directly; both go through caches that UpDate applies after it has walked the monitor.
 */
using System.Collections.Generic;

namespace Dradavio
{

    /// <summary>
    /// 直接监测 玩家与特定物体之间的交互行为
    /// </summary>
    public class DirectTriggerNode : SkillTriggerNode, IUpdateNode
    {
        private float KeepSafeTime= 4f;//每4秒触发一次

        /// <summary>
        /// Each value is a pooled countdown in seconds; ClearMonitorActorsDic returns all of them
        /// to the pool.
        /// </summary>
        private Dictionary<Actor, NodeCount> MonitorActorsDic = new Dictionary<Actor, NodeCount>();//设置关注的Actor

        /// <summary>
        /// Additions are queued here because this dictionary may be iterated when an actor arrives,
        /// as the comment in OnAddActor notes.
        /// </summary>
        private List<Actor> MonotorCache = new List<Actor>();//新加入MonitorActorsDic的缓存

        private List<Actor> RemoveMonotorCache = new List<Actor>();//从MonitorActorsDic移除的缓存

        #region 生命周期

        public override void StartEffect()
        {
            base.StartEffect();
            EventHub.I.OnAfterExcuteDamageResult += OnAfterExcuteDamageResult;
            EventHub.I.OnActorDied += OnActorDied;
            EventHub.I.OnSkillNodeHitActor += OnSkillNodeHitActor;
            EventHub.I.OnRemoveActor += OnRemoveActor;
            EventHub.I.OnAddActor += OnAddActor;
            EventHub.I.OnBattleStart_Last += OnBattleStart;
            EventHub.I.OnBattleEndLogic += OnBattleEnd;

            //如果脱协保护环 增加玩家节点
            AddPlayer();
        }

        public override void EndEffect()
        {
            base.EndEffect();
            EventHub.I.OnAfterExcuteDamageResult -= OnAfterExcuteDamageResult;
            EventHub.I.OnActorDied -= OnActorDied;
            EventHub.I.OnSkillNodeHitActor -= OnSkillNodeHitActor;
            EventHub.I.OnRemoveActor -= OnRemoveActor;
            EventHub.I.OnAddActor -= OnAddActor;
            EventHub.I.OnBattleStart_Last -= OnBattleStart;
            EventHub.I.OnBattleEndLogic -= OnBattleEnd;
            ClearMonitorActorsDic();
        }

        private void OnBattleStart(MapRoomData obj)
        {
            if(BattleEnd)
            {
                return;
            }
            AddPlayer();
        }

        private void AddPlayer()
        {
            // Only a keep-safe node under a BrainNode monitors the player.
            if (!IsKeepSafeNode || !(ParentNode is BrainNode) || MonitorActorsDic.ContainsKey(Player))
            {
                return;
            }
            MonotorCache.Add(Player);
        }

        private void OnBattleEnd()
        {
            if (MonitorActorsDic.ContainsKey(Player))
            {
                // This only queues the removal, which takes effect on the next UpDate.
                RemoveActorCount(Player, true);
            }
        }

        public override void DetachFromParentNode(SkillNode parent)
        {
            base.DetachFromParentNode(parent);
            ClearMonitorActorsDic();
        }


        private void ClearMonitorActorsDic()
        {
            foreach(var a in MonitorActorsDic)
            {
                ObjectPool<NodeCount>.I.Release(a.Value);
            }
            MonitorActorsDic.Clear();
        }

        #endregion

        #region 脱协保护环
        public void UpDate(float deltaTime)
        {
            if (!IsKeepSafeNode)
            {
                return;
            }
            foreach (var pair in MonitorActorsDic)
            {
                //更新计数 并进行判断
                pair.Value.Count -= deltaTime;
                // Example: with a 4 s countdown and 0.02 s frames, an actor that takes no damage
                // triggers after 200 frames.
                if (pair.Value.Count <= 0)
                {
                    foreach (var a in GetEffectChildNodes<INoActorEffect>())
                    {
                        a.Effect(pair.Key);
                        pair.Value.Count = KeepSafeTime;
                    }
                    TriggerActivate();
                }
            }
            // Queued actors join after the loop, so their countdown starts on the next frame.
            if(MonotorCache.Count>0)
            {
                MonotorCache.ForEach(a => AddActorCount(a));
                MonotorCache.Clear();
            }
            if(RemoveMonotorCache.Count > 0)
            {
                // Removals are applied after additions, so an actor queued for both in one frame
                // ends up removed.
                foreach(var a in RemoveMonotorCache)
                {
                    ObjectPool<NodeCount>.I.Release(MonitorActorsDic[a]);
                    MonitorActorsDic.Remove(a);
                }
                RemoveMonotorCache.Clear();
            }
        }

        public void ClearCount()
        {
            if (!IsKeepSafeNode)
            {
                return;
            }
            foreach(var pair in MonitorActorsDic)
            {
                // Refills every countdown to the full value instead of setting it to zero, which
                // delays the next keep-safe trigger.
                pair.Value.Count = KeepSafeTime;
            }
        }


        #endregion

        #region 增减计数
        private void OnRemoveActor(Actor actor,string reason)
        {
            if(BattleEnd)
            {
                return;
            }
            if (!MonitorActorsDic.ContainsKey(actor))
            {
                return;
            }
            RemoveActorCount(actor, true);
        }

        private void OnAddActor(Actor actor)
        {
            if(BattleEnd)
            {
                return;
            }
            // Only actors summoned by this node's parent are monitored, and only in keep-safe
            // mode.
            if((actor.SummonEffectNode !=ParentNode)||!IsKeepSafeNode)
            {
                return;
            }
            //不直接🉑Add 因为符卡那里的uptate循环内有可能增删容器 会报异常
            MonotorCache.Add(actor);
        }



        private void AddActorCount(Actor actor)
        {
            NodeCount physicalNodeCount = ObjectPool<NodeCount>.I.Get();
            physicalNodeCount.Count = KeepSafeTime;
            MonitorActorsDic[actor] = physicalNodeCount;
        }

        public void RemoveActorCount(Actor actor,bool remove)
        {
            // With remove set, the actor is queued for removal and any pending addition is
            // cancelled. Without it, the countdown is restored to full, which is how damage delays
            // the keep-safe trigger.
            if (remove)
            {
                if (MonitorActorsDic.ContainsKey(actor))
                {
                    RemoveMonotorCache.Add(actor);
                }
                MonotorCache.Remove(actor);
            }
            else
            {
                if (MonitorActorsDic.ContainsKey(actor))
                {
                    MonitorActorsDic[actor].Count = KeepSafeTime;
                }
            }
        }
        #endregion

        #region 事件

        /// <summary>
        /// 失去对目标的激活
        /// </summary>
        private void OnActorDied(Actor obj,Actor attacker, SkillNode atkSource)
        {
            if(BattleEnd)
            {
                return;
            }
            if (CsvSkillNode.event_id != NodeEvent.Death)
            {
                return;
            }
            // The effect runs only on actors that CheckEffectToActor accepts, but the activation
            // is reported for every death.
            if(CheckEffectToActor(obj))
            {
                foreach (INoActorEffect b in GetEffectChildNodes<INoActorEffect>()) { b.Effect(obj); }
            }
            TriggerActivate();
        }

        /// <summary>
        /// 被命中
        /// </summary>
        private void OnSkillNodeHitActor(SkillNode node, Actor atker, List<Actor> targets)
        {
            if(BattleEnd)
            {
                return;
            }
            // Only the player's hits count here, although the event is Hurt.
            if (atker != Player)
            {
                return;
            }
            if (CsvSkillNode.event_id != NodeEvent.Hurt)
            {
                return;
            }                 
            foreach (var a in targets)
            {
                if(a.Team!=Team.CanHitByPlayerSummoned)
                {
                    continue;
                }
                if (!CheckEffectToActor(a))
                {
                    continue;
                }
                // Each target has a 0.25 s cooldown, so a target hit repeatedly within that window
                // receives the effects once.
                if (a.IsGumantongHitCD)//在CD中
                {
                    continue;
                }
                a.IsGumantongHitCD = true;
                SkillTimeEX.AddTimeTask(this, 0.25f, () => {
                    a.IsGumantongHitCD = false;
                }, true);
                foreach (INoActorEffect b in GetEffectChildNodes<INoActorEffect>()) { b.Effect(a); }
            }
            TriggerActivate();
        }

        /// <summary>
        /// 收到伤害
        /// </summary>
        /// <param name="obj"></param>
        private void OnAfterExcuteDamageResult(DamageCalcResult obj)
        {
            if (BattleEnd)
            {
                return;
            }
            // Any damage restores the victim's keep-safe countdown, whatever event the node is
            // configured for.
            RemoveActorCount(obj.Damaged, false);
            if (CsvSkillNode.event_id != NodeEvent.Hurt)
            {
                return;
            }
            if (CheckEffectToActor(obj.Damaged))
            {
                foreach (INoActorEffect b in GetEffectChildNodes<INoActorEffect>()) { b.Effect(obj.Damaged); }
            }

            TriggerActivate();
        }




        #endregion

        private bool CheckEffectToActor(Actor actor)
        {
            // The player qualifies only under a BrainNode; any other actor must have been summoned
            // by this node's parent.
            if((actor is Player)&& (ParentNode as BrainNode) != null)
            {
                return true;
            }
            if (actor.SummonEffectNode != ParentNode)
            {
                return false;
            }
            return true;
        }

        public bool IsKeepSafeNode
        {
            get
            {
                return CsvSkillNode.entry == 2;
            }
        }
    }
}
