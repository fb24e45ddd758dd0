/*
 * Marks enemies that the parent skill node hits with bullets, melee, beams or rays, or affects
 * with abnormal or damage-over-time buffs. Each mark records this node and the releaser. When the
 * mark is removed, the child position effects run at the marked actor's position. A node
 * configured for DirectKillEnemy creates no marks; it fires instead when the parent node kills an
 * actor, at the position of the dead actor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 对大量的攻击进行标记
    /// </summary>
    public class MarkTriggerMode : SkillTriggerNode
    {
        private void Effect(Actor sender, List<Vector3> pos)
        {
            foreach (IEffectWithPos a in GetEffectChildNodes<IEffectWithPos>())
            {
                // Every effect runs at every position, so two effects and three positions make six
                // calls.
                foreach (var p in pos)
                    a.Effect(sender, p);
            }
            TriggerActivate();
        }

        #region 生命周期

        public override void StartEffect()
        {
            base.StartEffect();
            EventHub.I.OnRemoveActorMark += OnRemoveActorMark;
            EventHub.I.OnBeforeBulletHitActor += OnBulletHitActor;
            EventHub.I.OnBeforeMeleeHitActors += OnMeleeHitActors;
            EventHub.I.OnBeforeAddActorBuff += OnAddActorBuff;
            EventHub.I.OnBeforeBeamHitActors += OnBeamHitActors;
            EventHub.I.OnBeforeRaySkillHitActor += OnRaySkillHitActor;
            EventHub.I.OnActorDied += OnActorDied;
        }

        private void OnActorDied(Actor target, Actor atker, SkillNode node)
        {
            if (node == null)
            {
                return;
            }
            // Only kills credited to the parent node count; kills from other nodes are ignored.
            if (node != ParentNode)
            {
                return;
            }
            if (CsvSkillNode.event_id != NodeEvent.DirectKillEnemy)
            {
                return;
            }

            Actor realeaser = atker;
            List<Vector3> pos = new List<Vector3> { Utils.ToV3(target.Pos)};
            Effect(realeaser, pos);
        }

        private void OnRaySkillHitActor(ActorRaySkill skill, Actor target)
        {
            CreateMark(skill.Releaser, target, skill.ReleaseNode);
        }

        private void OnBeamHitActors(BeamSkill beam, List<Actor> targets)
        {
            foreach (var a in targets)
            {
                CreateMark(beam.Releaser, a, beam.ReleaserNode);
            }
        }

        private void OnAddActorBuff(ActorBuff buff)
        {
            if (buff is AbnormalBuff || buff is DotBuff)
            {
                CreateMark(buff.Releaser, buff.Owner, buff.ReleaseNode);
            }
        }

        private void OnMeleeHitActors(MeleeEffectNode node, Actor actor, List<Actor> target)
        {
            foreach (var a in target)
            {
                CreateMark(actor, a, node);
            }
        }

        private void OnBulletHitActor(ProjectileHitActorDataWrap data)
        {
            CreateMark(data.owner, data.target, data.SkillNode);
        }

        private void CreateMark(Actor realeaser, Actor target, SkillNode node)
        {
            // Every hit path ends here, and hits from any node other than the parent are ignored.
            if (node != ParentNode)
            {
                return;
            }
            if (realeaser == null || !ActorExt.IsEnemyEach(realeaser.Team,target.Team))
            {
                return;
            }
            // A KillEliteOrBoss node skips Boss and Normal targets, so only other monster types
            // get marks; a DirectKillEnemy node never marks.
            if (CsvSkillNode.event_id == NodeEvent.KillEliteOrBoss && (target.Csv.monstertype == MonsterType.Boss)|| (CsvSkillNode.event_id == NodeEvent.KillEliteOrBoss && target.Csv.monstertype == MonsterType.Normal)
                ||CsvSkillNode.event_id == NodeEvent.DirectKillEnemy)
            {
                return;
            }
            MarkTriggerNodeMark mark = SingletonObj<SkillFactory>.I.CreateMapFuncSkill("MarkTriggerNodeMark", target) as MarkTriggerNodeMark;
            // OnRemoveActorMark later uses this back-reference to pick out this node's own marks.
            mark.ReleaseNode = this;
            mark.Releaser = realeaser;
            SingletonObj<SkillManager>.I.AddActorMark(mark);
        }

        private void OnRemoveActorMark(ActorMark mark)
        {
            if (BattleEnd)
            {
                return;
            }
            // Marks made by other nodes are ignored.
            if (mark.ReleaseNode != this)
            {
                return;
            }
  
            Actor realeaser = mark.Releaser;
            List<Vector3> actorsPos = new List<Vector3> { Utils.ToV3(mark.Owner.Pos )};
            Effect(realeaser, actorsPos);
        }

        public override void EndEffect()
        {
            base.EndEffect();
            EventHub.I.OnRemoveActorMark -= OnRemoveActorMark;
            EventHub.I.OnBeforeBulletHitActor -= OnBulletHitActor;
            EventHub.I.OnBeforeMeleeHitActors -= OnMeleeHitActors;
            EventHub.I.OnBeforeAddActorBuff -= OnAddActorBuff;
            EventHub.I.OnActorDied -= OnActorDied;
            EventHub.I.OnBeforeBeamHitActors -= OnBeamHitActors;
            EventHub.I.OnBeforeRaySkillHitActor -= OnRaySkillHitActor;
        }


        #endregion
    }
}
