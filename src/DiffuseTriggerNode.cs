/*
 * Forwards several kinds of trigger to the node's child effects and then reports the activation.
 * Callers can trigger it directly through Trigger or TriggerWithPos. It also reacts to bullet,
 * buff, area and beam report events, but only when the report names this node as the interval node
 * and the node is an aura. In those cases each transform-based child effect runs on the reported
 * object's transform. While children are attached, the node's entry value also sets their dynamic
 * range scaling.
 */
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 扩散监测
    /// </summary>
    public class DiffuseTriggerNode : SkillTriggerNode, IIntervalPosTrigger
    {
        public bool IsAura
        {
            get
            {
                // The report handlers bail out unless this is true, so a non-aura node reacts only
                // to direct calls.
                return NodeType == EnumNodeType.Aura;
            }
        }

        public void Trigger(Actor sender)
        {
            foreach (INoActorEffect a in GetEffectChildNodes<INoActorEffect>())
            {
                a.Effect(sender);
            }
            // Activation is reported even when no child effect of the matching interface exists.
            TriggerActivate();
        }

        public void TriggerWithPos(Actor sender, Vector3 pos)
        {
            foreach (IEffectWithPos a in GetEffectChildNodes<IEffectWithPos>())
            {
                a.Effect(sender, pos);
            }
            TriggerActivate();
        }

        private void OnGameobjectReportBullet(SkillNode reportNode, SkillNode intevalNode, Actor sender, BulletObj obj)
        {
            if(BattleEnd)
            {
                return;
            }
            // Every node of this type receives each report, so the interval-node check stops one
            // node from acting on another node's objects.
            if (intevalNode != this || !IsAura)
            {
                return;
            }
            foreach (IEffectWithTrans a in GetEffectChildNodes<IEffectWithTrans>())
            {
                a.Effect(sender, obj.transform);
            }
            TriggerActivate();
        }

        #region 生命周期

        public override void StartEffect()
        {
            base.StartEffect();
            EventHub.I.OnGameobjectReportBullet += OnGameobjectReportBullet;
            EventHub.I.OnGameobjectReportBuff += OnGameobjectReportBuff;
            EventHub.I.OnGameobjectReportArea += OnGameobjectReportArea;
            EventHub.I.OnGameobjectReportBeam += OnGameobjectReportBeam;
        }

        public override void AttachChildNode(SkillNode child)
        {
            base.AttachChildNode(child);
            // Every dynamic-scale child is reset on each attach: entry 100 makes it grow, entry
            // 101 makes it shrink, and any other entry sets None.
            foreach (var a in GetEffectChildNodes<IDynamicChangeRangeScale>())
            {
                if (CsvSkillNode.entry == 100)
                {
                    a.EnumDynamicScaleType = EnumDynamicScaleType.ChangeBig;
                }
                else if (CsvSkillNode.entry == 101)
                {
                    a.EnumDynamicScaleType = EnumDynamicScaleType.ChangeSmall;
                }
                else
                {
                    a.EnumDynamicScaleType = EnumDynamicScaleType.None;
                }

            }
        }

        public override void DetachFromChildNode(SkillNode child)
        {
            base.DetachFromChildNode(child);
            // All remaining dynamic-scale children go back to None, whatever the entry value is.
            foreach (var a in GetEffectChildNodes<IDynamicChangeRangeScale>())
            {
                a.EnumDynamicScaleType = EnumDynamicScaleType.None;
            }
        }

        private void OnGameobjectReportBeam(SkillNode reportNode, SkillNode intevalNode, Actor sender,BeamObj beam)
        {
            if (BattleEnd)
            {
                return;
            }
            if (intevalNode != this || !IsAura)
            {
                return;
            }
            // Both beam ends are used, so each effect can run twice for one beam, once per end
            // that is not null.
            foreach (IEffectWithTrans a in GetEffectChildNodes<IEffectWithTrans>())
            {
                if (beam.m_start != null)
                {
                    a.Effect(sender, beam.m_start);
                }

                if (beam.m_end != null)
                {
                    a.Effect(sender, beam.m_end);
                }
            }
            TriggerActivate();
        }

        private void OnGameobjectReportArea(SkillNode reportNode, SkillNode intevalNode, Actor sender, AreaEffect area)
        {
            if (BattleEnd)
            {
                return;
            }
            if (intevalNode != this || !IsAura)
            {
                return;
            }
            foreach (IEffectWithTrans a in GetEffectChildNodes<IEffectWithTrans>())
            {
                a.Effect(sender, area.transform);
            }
            TriggerActivate();
        }

        private void OnGameobjectReportBuff(SkillNode reportNode, SkillNode intevalNode, Actor sender, ActorEffectCtrl buff)
        {
            if (BattleEnd)
            {
                return;
            }
            if (intevalNode != this || !IsAura)
            {
                return;
            }
            foreach (IEffectWithTrans a in GetEffectChildNodes<IEffectWithTrans>())
            {
                a.Effect(sender, buff.transform);
            }
            TriggerActivate();
        }

        public override void EndEffect()
        {
            base.EndEffect();
            EventHub.I.OnGameobjectReportBullet -= OnGameobjectReportBullet;
            EventHub.I.OnGameobjectReportBuff -= OnGameobjectReportBuff;
            EventHub.I.OnGameobjectReportArea -= OnGameobjectReportArea;
            EventHub.I.OnGameobjectReportBeam -= OnGameobjectReportBeam;
        }
        #endregion
    }
}
