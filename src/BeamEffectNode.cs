/*
 * Links beams between scene objects and deals their damage. CSV setup fixes the link rule, beam id
 * and link range. Each Effect overload picks a start transform, and CreateBeam joins it to every
 * alive actor in range that the link rule accepts, skipping pairs already joined; each new beam is
 * kept in BeamSkills and registered with SkillManager. Between StartEffect and EndEffect the node
 * listens to EventHub: hit reports deal damage to enemies, removal reports drop beams from
 * BeamSkills, and interval reports fire position triggers at the beam ends.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Swift;

namespace Dradavio
{
	public class BeamEffectNode : SkillEffectNode, INoActorEffect, IActorEffect, IEffectWithTrans
    {
		#region 属性
		public float CheckRange;
		public int BeamID;
		public EnumBeamLinkType LinkType;
		public float MaxlinkRange;
		#endregion

		#region SetCsvData
		// 设置Csv里面的数据
		protected override void SetCsvData_Internal(CsvSkillNode csv, SRandom srand)
		{
			base.SetCsvData_Internal(csv, srand);
			LinkType = csv.link_type;
			MaxlinkRange = this.GetMaxLinkRange(srand);
			// The search radius is the rolled link range; CreateBeam tests distances against
			// CheckRange.
			CheckRange = MaxlinkRange;
			BeamID = csv.beam_id;
		}
		#endregion

		public void Effect(Actor sender)
		{
			if (sender == null || sender.Map == null || MapSceneManager.CurMapScene == null)
			{
				return;
			}
			var actor_obj = MapSceneManager.CurMapScene.GetActorObj(sender);
			if (actor_obj == null)
			{
				return;
			}
			// Both actor overloads release the skill before building beams; the target-list
			// overload does not, and starts one search from each target's object instead.
			this.ReleaseSkill(sender);
			CreateBeam(sender, actor_obj.transform);
		}
		
        public void Effect(Actor sender,Transform trans)
		{
			if (trans == null)
			{
				return;
			}
			this.ReleaseSkill(sender);
			CreateBeam(sender, trans);

		}

		public void Effect(Actor sender, IList<Actor> targtes)
		{
			if (sender == null || sender.Map == null || MapSceneManager.CurMapScene == null)
			{
				return;
			}
			// 选择可以产生连线的部分
			foreach (var target in targtes)
			{
				// 生成连线效果
				var actor_obj = MapSceneManager.CurMapScene.GetActorObj(target);
				if (actor_obj == null)
				{
					return;
				}
				CreateBeam(sender, actor_obj.transform);	
			}

		}
		private void CreateBeam(Actor sender, Transform start)
		{
			if (start == null || MapSceneManager.CurMapScene == null)
			{
				return;
			}
			var actor_objs = MapSceneManager.CurMapScene.ActorDic;
			foreach (var actor_obj_gameObj in actor_objs)
			{
				var actor_obj = actor_obj_gameObj.Value;
				if (actor_obj.Actor.State != ActorState.Alive)
				{
					continue;
				}


				// The test is strictly less-than: with CheckRange 5, an actor 4.9 away can link
				// and one exactly 5 away cannot. It measures from the start transform's position
				// to the actor's logical Pos.
				if (Vector3.Distance(start.position, actor_obj.Actor.Pos.ToV3()) >= this.CheckRange)
				{
					continue;
				}

				if (!CheckActorCanLink(actor_obj.Actor, sender))
				{
					continue;
				}
				var obj = actor_obj;
				if (obj == null)
				{
					continue;
				}
				//是否连线判断
				bool is_connect = false;
				// A pair counts as linked when one owned beam has both the start and this actor's
				// transform as linked points, so repeated calls add no second beam between the
				// same two objects.
				foreach (var item in BeamSkills)
				{
					if (item.CheckIsLinkedPoint(start) && item.CheckIsLinkedPoint(obj.transform))
					{
						is_connect = true;
						break;
					}
				}
				if (is_connect)
				{
					continue;
				}
				var beam_skill = new BeamSkill();
				beam_skill.BeamID = this.BeamID;
				// Each beam lasts the node's Duration and refers back to this node;
				// OnBeamHitActors only accepts beams still kept in BeamSkills.
				beam_skill.SetSkillNode(this, start, obj.transform, sender, this.Duration);
				this.BeamSkills.Add(beam_skill);
				SingletonObj<SkillManager>.I.AddBeam(beam_skill);
			}
		}

		private bool CheckActorCanLink(Actor actor, Actor sender)
		{
			// Each link type names one test on the candidate; a link type not listed here links
			// nothing.
			switch (this.LinkType)
			{
				case EnumBeamLinkType.Summon:
					return actor.SummonEffectNode != null;
				case EnumBeamLinkType.DamageMove:
					{
						ActorBuff buf;
						return SingletonObj<BuffManager>.I.CheckActorBuffExit<MoveSpeedDown>(actor, out buf) || actor.IsChillState;
					}
				case EnumBeamLinkType.Buff:
					{
						foreach (var i in actor.Buffs)
						{
							if (i is GainBuff)
							{
								return true;
							}
						}
						return false;
					}
				case EnumBeamLinkType.DeBuff:
					{
						foreach (var i in actor.Buffs)
						{
							if (i is AbnormalBuff)
							{
								return true;
							}
						}
						return false;
					}
				case EnumBeamLinkType.BossOrEditorElite:
					{
						return actor.Csv.IsEliteOrBoss();

					}
				case EnumBeamLinkType.Supplies:
					{
						return actor.SuppliesEffectNode != null;
					}
				case EnumBeamLinkType.HealthEnemy:
					{
						if (sender == null)
						{
							return false;
						}
						// Needs a sender whose team is an enemy of the candidate's team, and a
						// candidate whose HP scale is exactly 1.
						return actor.Team.IsEnemyEach(sender.Team) && actor.GetHPScale == 1;
					}
			}
			return false;
		}

		public override void StartEffect()
		{
			base.StartEffect();
			SingletonObj<EventHub>.I.OnBeamHitActors += OnBeamHitActors;
			SingletonObj<EventHub>.I.OnRemoveBeam += OnRemoveBeam;
			SingletonObj<EventHub>.I.OnGameobjectReportBeam += OnGameobjectReportBeam;
		}


		private void OnGameobjectReportBeam(SkillNode reportNode, SkillNode intevalNode, Actor sender, BeamObj beam)
		{
            if (BattleEnd)
            {
				return;
            }
            if (reportNode != this)
            {
				return;
			}
			// Every interval position trigger child fires twice, once at each beam end, whichever
			// interval node sent the report.
			var interval_triggers = this.GetTrigggerChildNodes<IIntervalPosTrigger>();
			foreach (var i in interval_triggers)
			{
				i.TriggerWithPos(sender, beam.m_start.position);
				i.TriggerWithPos(sender, beam.m_end.position);
			}
		}

		private void OnRemoveBeam(BeamSkill beamSkill)
		{
			if (BattleEnd)
			{
				return;
			}
			// Dropping the beam stops later hit reports for it and frees the pair for a new link
			// in CreateBeam.
			this.BeamSkills.Remove(beamSkill);
		}

		private void OnBeamHitActors(BeamSkill beamSkill, List<Actor> targets)
		{
			if (BattleEnd)
			{
				return;
			}
			if (!this.BeamSkills.Contains(beamSkill))
				return;

			foreach (var target in targets)
			{
				// Only enemies of the beam's releaser take damage; other actors the beam touches
				// are ignored.
				if (beamSkill.Releaser.IsEnemy(target))
				{
					this.ResolvesDamage(beamSkill.Releaser, target);
				}
			}
		}
		public override void EndEffect()
		{
			base.EndEffect();
			SingletonObj<EventHub>.I.OnBeamHitActors -= OnBeamHitActors;
			SingletonObj<EventHub>.I.OnRemoveBeam -= OnRemoveBeam;
			SingletonObj<EventHub>.I.OnGameobjectReportBeam -= OnGameobjectReportBeam;
			// Handlers are detached first. Each beam is then handed to SkillManager from a copy,
			// so a change to BeamSkills during a removal cannot disturb the loop.
			foreach (var i in this.BeamSkills.ToArray())
			{
				SingletonObj<SkillManager>.I.RemoveBeamSkill(i);
			}
			this.BeamSkills.Clear();
		}
		/// <summary>
		/// Beams this node created and still owns: filled by CreateBeam, shrunk by OnRemoveBeam and
		/// emptied by EndEffect.
		/// </summary>
		public List<BeamSkill> BeamSkills = new List<BeamSkill>();
	}
}
