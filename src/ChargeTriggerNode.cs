/*
 * Counts charges per actor and fires the node's child effects each time an actor's count reaches
 * the maximum. The counted events are pickups, abnormal buffs, crits, hits and enemy deaths; in
 * Idle or Move mode, time spent standing still or moving also counts. StartEffect clears the state
 * and subscribes the handlers, and EndEffect clears it and unsubscribes them. Each handler runs
 * CheckTriggerConditionWithEvent and then Charge, which passes the count to CountAdd. When
 * CountAdd reaches the maximum it fires the effects and CountReduce takes the maximum back off.
 * When the parent is a BrainNode the Player is charged; otherwise the actors summoned by the
 * parent are charged.
 */
using Swift;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 充能
    /// </summary>
    public class ChargeTriggerNode : SkillTriggerNode, IUpdateNode, ICharge
    {
        /// <summary>
        /// Each time an actor's timer in UpDate reaches this value it gets one charge, so 2 s of
        /// continuous qualifying state gives four charges.
        /// </summary>
        private float KeepTime = 0.5f;//保持xx秒移动/静止

        private float KeepMoveTime = 1f;

        /// <summary>
        /// Base maximum, rolled once when the CSV data is loaded; MaxChargeTimes adjusts it on
        /// every read.
        /// </summary>
        private int maxChargeTimes;

        /// <summary>
        /// An entry is deleted once its count falls to zero or below, so a missing key means zero
        /// charges.
        /// </summary>
        private Dictionary<Actor, int> ChargeTimes = new Dictionary<Actor, int>();//<目标,当前充能数>

        /// <summary>
        /// Per-actor timers for Idle/Move mode, using NodeCount objects from the shared pool.
        /// </summary>
        private Dictionary<Actor, NodeCount> ActorIdleTimeCount = new Dictionary<Actor, NodeCount>();

        private List<Actor> ChargeCache = new List<Actor>();//用于暂存 准备激活的actor

        protected override void SetCsvData_Internal(CsvSkillNode csv, SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);
            // Rolled with the node's seeded random so the maximum follows the battle's random
            // stream.
            maxChargeTimes = this.GetMaxChargeCount(srand);
        }

        public override void StartEffect()
        {
            base.StartEffect();
            // Counts are reset here so charges from an earlier activation never carry over.
            ChargeTimes.Clear();
            ActorIdleTimeCount.Clear();
            //单位死亡 开始计数
            EventHub.I.OnActorDied += OnActorDied;
            //添加异常
            EventHub.I.OnActorBuffAddLayer += OnActorBuffAddLayer;
            //暴击伤害
            EventHub.I.OnBeforeExecuteDamageResult += OnBeforeExecuteDamageResult;
            //命中
            EventHub.I.OnSkillNodeHitActor += OnSkillNodeHitActor;
            //移动
            EventHub.I.OnAddActor += OnAddActor;
            //拾取道具
            EventHub.I.OnPickUpCell += OnPickUpCell;
            //移除
            EventHub.I.OnRemoveActor += OnRemoveActor;
            // Only Idle/Move mode needs timers; the event subscriptions above stay active in every
            // mode.
            if (!IsKeepIdleOrMoveMode)
            {
                return;
            }
            //人偶和 盟友召唤物生成时 会走OnAddActor
            if(ParentNode is BrainNode)
            {
                // The player is registered directly here because it is never announced through
                // OnAddActor for this node.
                AddIdleActor(Player);
            }
        }

        /// <summary>
        /// Removing an actor drops its charges and timer so that a reused actor does not start with
        /// stale counts.
        /// </summary>
        private void OnRemoveActor(Actor actor, string reason)
        {
            ChargeTimes.Remove(actor);
            ActorIdleTimeCount.Remove(actor);
        }

        #region 捡拾充能

        /// <summary>
        /// 拾取道具
        /// </summary>
        /// <param name="actor"></param>
        private void OnPickUpCell(Actor actor)
        {
            if(BattleEnd)
            {
                return;
            }
            if (CheckTriggerConditionWithEvent(NodeEvent.PickUpCell, actor))
            {
                Charge(actor);
            }
        }

        #endregion
        private void OnAddActor(Actor actor)
        {
            if (BattleEnd)
            {
                return;
            }
            // Only actors summoned by this node's own parent get an idle/move timer.
            if (actor.SummonEffectNode != ParentNode)
            {
                return;
            }
            if (!IsKeepIdleOrMoveMode)
            {
                return;
            }
            AddIdleActor(actor);
        }


        public override void EndEffect()
        {
            base.EndEffect();
            ChargeTimes.Clear();
            ActorIdleTimeCount.Clear();
            EventHub.I.OnActorDied -= OnActorDied;
            EventHub.I.OnActorBuffAddLayer -= OnActorBuffAddLayer;
            EventHub.I.OnBeforeExecuteDamageResult -= OnBeforeExecuteDamageResult;
            EventHub.I.OnSkillNodeHitActor -= OnSkillNodeHitActor;
            EventHub.I.OnAddActor -= OnAddActor;
            EventHub.I.OnPickUpCell -= OnPickUpCell;
            EventHub.I.OnRemoveActor -= OnRemoveActor;
        }

        #region 给异常充能

        private void OnActorBuffAddLayer(Actor owner, ActorBuff buff)
        {
            if(BattleEnd)
            {
                return;
            }

            if (Player == null||buff.Releaser==null)
            {
                return;
            }
            if (!(buff is AbnormalBuff))
            {
                return;
            }

            // The releaser is both checked and charged, and the buff's owner plays no part.
            if (CheckTriggerConditionWithEvent(NodeEvent.CauseAbnormal, buff.Releaser))
            {
                Charge(buff.Releaser);
            }
        }

        #endregion


        public override void DetachFromParentNode(SkillNode parent)
        {
            base.DetachFromParentNode(parent);
            //脱离父节点 清除physicalCount
            foreach (var a in ActorIdleTimeCount.Keys.ToArray())
            {
                RemoveIdleActor(a);
            }
        }

        #region 给target充能

        /// <summary>
        /// 目标死亡
        /// 两种情况
        /// 玩家死亡自己给自己叠一层
        /// 召唤出来的其他actor死亡 给玩家自己叠一层  死亡的actor充能
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="attacker"></param>
        /// <param name="node"></param>
        private void OnActorDied(Actor actor, Actor attacker, SkillNode node)
        {
            if(BattleEnd)
            {
                return;
            }
            // The dead actor's state is dropped before any filtering, so this happens even when no
            // charge follows.
            ChargeTimes.Remove(actor);
            ActorIdleTimeCount.Remove(actor);
            if (attacker == null)
            {
                return;
            }
            // Two hostility checks run: the killer must be hostile to the victim, and the victim
            // must be hostile to the Player.
            if (!attacker.IsEnemy(actor))
            {
                return;
            }
            if (!Player.IsEnemy(actor))
            {
                return;
            }
            if (!CheckTriggerConditionWithEvent(NodeEvent.EnemyDeath, attacker))
            {
                return;
            }
            if(ParentNode is BrainNode)
            {
                Charge(Player);
            }
            else if(ParentNode is SummonEffectNode node_se)
            {
                //召唤物死亡
                foreach(var a in node_se.summonedLst)
                {
                    Charge(a);
                }
            }
        }

        #endregion

        #region 给自己充能

        /// <summary>
        /// 暴击
        /// </summary>
        /// <param name="r"></param>
        private void OnBeforeExecuteDamageResult(DamageCalcResult r)
        {
            if (BattleEnd)
            {
                return;
            }
            if(!r.crit)
            {
                return;
            }
            // The charge goes to the attacker recorded in the damage result, not to the actor that
            // was hit.
            if (CheckTriggerConditionWithEvent(NodeEvent.Crit, r.Wrap.attacker))
            {
                Charge(r.Wrap.attacker);
            }
        }

        /// <summary>
        /// 命中
        /// </summary>
        private void OnSkillNodeHitActor(SkillNode node, Actor atker, List<Actor> targets)
        {
            if (BattleEnd)
            {
                return;
            }
            if (targets == null)
            {
                return;
            }
            if (!CheckTriggerConditionWithEvent(NodeEvent.Hit, atker))
            {
                return;
            }
            // One charge is added for each target other than the attacker, so one hit on three
            // other actors adds three charges.
            foreach(var a in targets)
            {
                if (a != atker)
                {
                    Charge(atker);
                }
            }
        }

        #endregion
        /// <summary>
        /// 充能有两种情况
        /// 玩家自己的行为 给玩家充能  玩家给召唤物充能
        /// 召唤物的行为 给召唤物自己充能
        /// </summary>
        /// <param name="nodeEvent"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        private bool CheckTriggerConditionWithEvent(NodeEvent nodeEvent,Actor sender)
        {
            // A null sender never qualifies, which also shields the Player.ShareChargeConditions
            // lookup below.
            if (sender == null)
            {
                return false;
            }
            // Under any parent other than BrainNode, the player's own actions are rejected.
            if(!(ParentNode is BrainNode)&& sender is Player)
            {
                //由召唤物monster产生的条件 不会 对玩家的充能产生影响
                return false;
            }
            // A sender qualifies if it is the Player under a BrainNode or was summoned by this
            // parent; a node configured for EnemyDeath accepts any sender. The event must then
            // match the configured event or appear in the player's shared charge conditions.
            if ((ParentNode is BrainNode && sender is Player)
                || (sender.SummonEffectNode!=null && sender.SummonEffectNode == ParentNode)
                || (CsvSkillNode.event_id== NodeEvent.EnemyDeath))
            {
                if (CsvSkillNode.event_id == nodeEvent
                    || Player.ShareChargeConditions.Contains(nodeEvent)
                    )
                {
                    return true;
                }
            }
            return false;
        }

        private int MaxChargeTimes
        {
            get
            {
                // Recomputed on every read from the base value, the Player and this node, so the
                // maximum can change mid-battle.
                return ParameterCal.GetMaxChargeCount(maxChargeTimes, Player, this);
            }
        }

        private void Charge(Actor sender)
        {
            if (sender == null)
            {
                Debug.Log($"null charge sender null");
                return;
            }
            // With ExChargeTimes 1 each trigger adds 2; with 0 it adds 1.
            int addNum = 1 + Player.ExChargeTimes;
            CountAdd(sender, addNum);
        }

        /// <summary>
        /// 充能次数增加
        /// </summary>
        /// <param name="sender"></param>
        private void CountAdd(Actor sender, int v)
        {
            // Example with a maximum of 3 and an add of 2: the count goes 0→2 (no fire), then 2→4,
            // which fires once and is cut by 3 to 1. The effects fire at most once per call, even
            // when the count reaches two maximums or more.
            if (ChargeTimes.ContainsKey(sender))
            {
                ChargeTimes[sender] += v;
            }
            else
            {
                ChargeTimes.Add(sender, v);
            }
            if (ChargeTimes[sender] >= MaxChargeTimes)
            {
                EventHub.I.NotifyOnSkillNodeActivate(this);
                foreach(var a in GetEffectChildNodes<INoActorEffect>())
                {
                    a.Effect(sender);
                }
                CountReduce(sender, MaxChargeTimes);
            }
            // Listeners are told that charges were added on every call, whether or not the node
            // fired.
            EventHub.I.NofityOnSkillChangeAdd(this, true);
        }

        /// <summary>
        /// 充能次数减少
        /// </summary>
        /// <param name="sender"></param>
        private void CountReduce(Actor sender, int v)
        {
            // Unknown actors are ignored, so a reduction never creates a negative entry.
            if (sender == null || !ChargeTimes.ContainsKey(sender))
            {
                return;
            }
            ChargeTimes[sender] -= v;
            EventHub.I.NofityOnSkillChangeAdd(this, false);
            if (ChargeTimes[sender] <= 0)
            {
                ChargeTimes.Remove(sender);
            }
        }

        #region ICharge

        public int CurEnergy
        {
            get
            {
                // Only the Player's count is reported, so charges held by summons never appear
                // here.
                if (Player == null)
                {
                    return 0;
                }
                if (ChargeTimes.ContainsKey(Player))
                {
                    return ChargeTimes[Player];
                }
                return 0;
            }
        }

        public int MaxEnergy
        {
            get
            {
                return MaxChargeTimes;
            }
        }

        #endregion

        #region 自动增长 保持静止 保持移动 


        private bool IsKeepIdleOrMoveMode
        {
            get
            {
                return CsvSkillNode.event_id == NodeEvent.Idle
                    || CsvSkillNode.event_id == NodeEvent.Move;
            }
        }


        public void UpDate(float dt)
        {
            if (!IsKeepIdleOrMoveMode)
            {
                return;
            }
            // Any frame that fails the condition sets the timer back to zero, so only unbroken
            // idle or movement adds up.
            foreach(var pair in ActorIdleTimeCount)
            {
                if( 
                    (pair.Key.CurMoveSpeed == 0 && CsvSkillNode.event_id == NodeEvent.Idle)
                    || (pair.Key.CurMoveSpeed != 0 && CsvSkillNode.event_id == NodeEvent.Move)
                  )
                {
                    pair.Value.Count += dt;
                    if (pair.Value.Count >= KeepTime)
                    {
                        pair.Value.Count = 0;
                        //这样做是为了防止 充能数量>1时 ChargeTimes[actor]>MaxCharge ChargeTimes[actor]将会移除actor
                        ChargeCache.Add(pair.Key);
                    }
                }
                else
                {
                    //不满足条件 则重置技能计时
                    pair.Value.Count = 0;
                }
            }
            // The charges are applied after the loop, so the effects that Charge runs stay outside
            // the enumeration of ActorIdleTimeCount.
            foreach(var a in ChargeCache)
            {
                Charge(a);
            }
            ChargeCache.Clear();
        }

        /// <summary>
        /// Timers are reset without removing actors, so counting starts again from zero on the next
        /// UpDate.
        /// </summary>
        public void ClearCount()
        {
            foreach(var pair in ActorIdleTimeCount)
            {
                pair.Value.Count = 0;
            }
        }

        private void AddIdleActor(Actor actor)
        {
            // A duplicate add is ignored, which keeps one pooled timer per actor.
            if (ActorIdleTimeCount.ContainsKey(actor))
            {
                return;
            }
            NodeCount physicalNodeCount = ObjectPool<NodeCount>.I.Get();
            ActorIdleTimeCount[actor] = physicalNodeCount;
        }

        private void RemoveIdleActor(Actor actor)
        {
            // The timer is returned to the pool only after it leaves the dictionary, so no entry
            // ever points at a released object.
            if (ActorIdleTimeCount.TryGetValue(actor, out NodeCount physicalCount))
            {
                ActorIdleTimeCount.Remove(actor);
                ObjectPool<NodeCount>.I.Release(physicalCount);
            }
        }

        #endregion

    }
}
