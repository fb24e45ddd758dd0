/*
 * Area effects around a centre point, with a size, duration, buff ID and damage. InitWithNode
 * binds the skill to its release node. If that node implements IDynamicChangeRangeScale, it also
 * starts a timed task that grows or shrinks RangeScale. OnAttach subscribes three EventHub
 * handlers and OnDetach removes them, so each attach needs a matching detach. When the hub reports
 * that this skill hit actors, it applies BuffID to units and traps and can deal Damage. When its
 * release node loses effect, it asks SkillManager to remove the skill.
 */
using System.Collections.Generic;
using System;
using Dradavio;
using UnityEngine;

namespace Dradavio
{
    public class AreaSkill : Skill //最基础的区域效果
    {
        public Transform FollowTrans;
        public Vector3 Pos; //中心位置
        public SkillNode ReleaseNode;
        public float DurationTime; //持续时间
        public float Range;
        public float RangeScale;
        public float Width;
        public float Interval; //不用赋值，需要时针对每个skill添加
        public int BuffID; //区域效果（命中）添加buff的ID
        public int AreaEffectID;
        public int Damage;
        public ActorBuff CreateBuff;
        public bool PreUnEffect; //提前移除回调
        public Vector3 Dir;
        /// <summary>
        /// Effective radius, e.g. Range 4 with RangeScale 0.5 gives 2.
        /// </summary>
        public float GetRange => Range * RangeScale;
        private string TaskChangeRangeID;
        private float OrlRangeScale;

        public virtual AreaShape AreaShape => AreaShape.Circle;

        /// <summary>
        /// Must run before GetRange is used: a node without IDynamicChangeRangeScale leaves
        /// RangeScale and OrlRangeScale at their current values, which are 0 on a fresh instance.
        /// </summary>
        public void InitWithNode(SkillNode node)
        {
            ReleaseNode = node;
            if (ReleaseNode is IDynamicChangeRangeScale scaleChange)
            {
                switch (scaleChange.EnumDynamicScaleType)
                {
                    case EnumDynamicScaleType.ChangeBig:
                        {
                            // If the tick runs every 0.25 s for 3 s, that is 12 ticks, so the
                            // scale climbs from 0.4 to 0.4 + 12 × 0.05 = 1.0.
                            OrlRangeScale = RangeScale = 0.4f;
                            // The completion callback clears the stored task ID, so ResetRange
                            // does not try to reset a finished task.
                            TaskChangeRangeID = this.AddTimeTask(3f, () => { TaskChangeRangeID = null; }, 0.25f, () => { RangeScale += 0.05f; });
                            break;
                        }

                    case EnumDynamicScaleType.ChangeSmall:
                        {
                            OrlRangeScale = RangeScale = 1f;
                            // Mirror of the growing case: 12 ticks of 0.05 take the scale from 1.0
                            // down to 0.4.
                            TaskChangeRangeID = this.AddTimeTask(3f, () => { TaskChangeRangeID = null; }, 0.25f, () => { RangeScale -= 0.05f; });
                            break;
                        }

                    default:
                        {
                            OrlRangeScale = RangeScale = 1f;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Restarts any running scale task through ResetTask, then puts the scale back to the value
        /// InitWithNode chose.
        /// </summary>
        public void ResetRange()
        {
            if (!string.IsNullOrEmpty(TaskChangeRangeID))
            {
                this.ResetTask(TaskChangeRangeID);
            }
            RangeScale = OrlRangeScale;
        }

        public void UpDate()
        {
        }

        /// <summary>
        /// Receives every area hit broadcast on the hub, so hits reported for other area skills are
        /// filtered out here.
        /// </summary>
        protected virtual void AreaEffectHitActors(AreaSkill skill, List<Actor> targets)
        {
            if (BattleEnd) return; //战斗结束不做动作
            if (skill != this) return;

            // The buff check looks only at the actor type, not at whether the actor is alive.
            if (BuffID > 0)
            {
                foreach (var item in targets)
                {
                    //在场者和尸体都受击
                    if ((item.Csv.type == ActorType.Unit ||
                        item.Csv.type == ActorType.Trap))
                    {
                        this.CreateAndAddActorBuff(BuffID, item);
                    }
                }
            }
            if (Damage > 0)
            {
                // Damage is dealt only when the created buff is a BlazeBuff; dead targets are
                // skipped, and ResolvesDamage on the release node does the actual resolution.
                if (CreateBuff is BlazeBuff)
                {
                    foreach (var item in targets)
                    {
                        if (item.IsDead()) continue;
                        ReleaseNode.ResolvesDamage(Releaser, item, Damage);
                    }
                }
            }
        }

        public override void OnAttach()
        {
            base.OnAttach();
            // These handlers stay registered on the singleton hub until OnDetach removes them.
            SingletonObj<EventHub>.I.OnNotifyAreaEffectHitActors += AreaEffectHitActors;
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect += OnSkillNodeLoseEffect;
            SingletonObj<EventHub>.I.OnRemoveActor += OnRemoveActor;
        }

        private void OnRemoveActor(Actor actor, string reason)
        {
        }

        private void OnSkillNodeLoseEffect(SkillNode node)
        {
            if (BattleEnd) return; //战斗结束不做动作
            if (node != ReleaseNode) return; //跨场景控制
            // Removal goes through SkillManager instead of detaching directly.
            SingletonObj<SkillManager>.I.RemoveAreaSkill(this);
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnNotifyAreaEffectHitActors -= AreaEffectHitActors;
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect -= OnSkillNodeLoseEffect;
            SingletonObj<EventHub>.I.OnRemoveActor -= OnRemoveActor;
            // Per-use state is cleared on detach, so a later attach starts without a created buff
            // or early-removal flag.
            CreateBuff = null;
            PreUnEffect = false;
        }
    }
}
