/*
 * Applies a buff from the skill CSV, either directly to actors or through area and aura objects.
 * The list overload adds the buff to each actor that passes CanEffectActor, the sender included.
 * Under a diffuse-trigger parent, the position and sender overloads create an area, and the
 * transform overload creates an aura on that transform. While started, the node listens to
 * EventHub: buff damage reports for this node are resolved, interval reports from its buff and
 * area objects fire the matching child trigger, and removal of its buffs or death of a buffed
 * actor fires actor event triggers.
 */
using System.Collections.Generic;
using UnityEngine;
using Swift;

namespace Dradavio
{
    public class BuffEffectNode : SkillEffectNode, IActorEffect, IEffectWithPos, INoActorEffect, IDynamicChangeRangeScale,IEffectWithTrans
	{
		#region Property
		public int Maxlayer;
		public float AtkUpScale;
		/// <summary>
		/// True only under a DiffuseTriggerNode parent that is not an aura; under any other parent
		/// neither this nor IsAuraEffect holds.
		/// </summary>
		public bool IsAreaEffect
		{
			get
			{
				var p = ParentNode as DiffuseTriggerNode;
				return p != null && !p.IsAura;
			}
		}

		public bool IsAuraEffect
		{
			get
			{
				var p = ParentNode as DiffuseTriggerNode;
				return p != null && p.IsAura;
			}
		}
		private EnumDynamicScaleType ScaleType;

		public EnumDynamicScaleType EnumDynamicScaleType
		{
			get => ScaleType;
			set => ScaleType = value;
		}
		#endregion

		#region setCsvData
		// 设置Csv里面的数据
		protected override void SetCsvData_Internal(CsvSkillNode csv, SRandom srand)
		{
			base.SetCsvData_Internal(csv, srand);
			Maxlayer = csv.GetMaxLayer(this, srand);
		}
		#endregion

		public Dictionary<string, float> AnyProperty = new Dictionary<string, float>();
		public void Effect(Actor sender, IList<Actor> targtes)
		{
			if (BattleEnd)
			{
				return;
			}
			foreach (var target in targtes)
			{
				if (CanEffectActor(sender, target))
				{
					this.CreateAndAddBuff(this.CsvSkillNode.buff_id, target, sender, Duration, Maxlayer);
				}
			}
			//buff也应用于技能释放者自己
			if (CanEffectActor(sender, sender))
			{
				// The sender is offered the buff as well, after the targets, whether or not it is
				// in the list.
				this.CreateAndAddBuff(this.CsvSkillNode.buff_id, sender, sender, Duration, Maxlayer);
			}
		}

		public override bool CanEffectActor(Actor sender, Actor actor)
		{
			if (sender == null)
			{
				return false;
			}
			// A missing buff row or a refusal from CheckBuffCanAdd blocks the buff.
			var csv = CsvManager.Instance.GetCsvActorBuff(this.CsvSkillNode.buff_id);
			if (csv == null || !ActorExt.CheckBuffCanAdd(sender, actor, this.CsvSkillNode.buff_id))
			{
				return false;
			}
			return true;
		}

		//buff可以释放区域
		public void Effect(Actor sender, Vector3 pos)
		{
			if (BattleEnd)
			{
				return;
			}
			// Outside an area parent only ReleaseSkill runs, and no area is created.
			if (this.IsAreaEffect)
			{
				this.CreateAreaskill(sender, pos, this.CsvSkillNode.buff_id, this.Duration
					, this.CsvSkillNode.areaeffect_id, this.ParentNode.Range(sender));
			}
			this.ReleaseSkill(sender);
		}

		//buff可以自身真实触发
		public void Effect(Actor sender)
		{
			if (BattleEnd)
			{
				return;
			}
			// Under a diffuse or aura parent the sender spawns an object instead of taking the
			// buff. An aura goes through the sender's scene transform; anything else becomes an
			// area at the sender's position, sized by the parent's range.
			if (ParentNode.NodeType == EnumNodeType.DiffuseTrigger ||
				ParentNode.NodeType == EnumNodeType.Aura)
			{
				if (this.IsAuraEffect)
				{
					if (sender.Map == null)
					{
						return;
					}
					var actorObj = MapSceneManager.CurMapScene.GetActorObj(sender);
					if (actorObj == null)
					{
						return;
					}
					this.Effect(sender, actorObj.transform);
				}
				else
				{
					this.CreateAreaskill(sender, sender.Pos.ToV3(), this.CsvSkillNode.buff_id, this.Duration
					, this.CsvSkillNode.areaeffect_id, this.ParentNode.Range(sender));
				}
				this.ReleaseSkill(sender);
				return;
			}
			// Under any other parent the buff goes straight onto the sender.
			if (!this.CanEffectActor(sender, sender))
			{
				return;
			}
			this.CreateAndAddBuff(this.CsvSkillNode.buff_id, sender, sender, Duration, Maxlayer);
		}

		public void Effect(Actor sender, Transform trans)
		{
			if (BattleEnd)
			{
				return;
			}
			// The aura needs an aura parent and an active object to follow; otherwise nothing
			// happens, not even ReleaseSkill.
			if (trans == null || !IsAuraEffect || !trans.gameObject.activeInHierarchy)
				return;
			this.CreateAureole(sender, trans, this.CsvSkillNode.buff_id, this.Duration
				, this.CsvSkillNode.aura_id, this.ParentNode.Range(sender));
			this.ReleaseSkill(sender);
		}

		protected void ResolveBuffDamage(SkillNode node, Actor releaser, Actor target, int damage)
		{
			if (BattleEnd)
			{
				return;
			}
			// This damage event reaches every subscribed buff node; only reports for this node are
			// resolved.
			if (node != this)
			{
				return;
			}
			this.ResolvesDamage(releaser, target, damage);
		}

		public override void StartEffect()
		{
			base.StartEffect();
			SingletonObj<EventHub>.I.OnActorDied += OnActorDied;
			SingletonObj<EventHub>.I.OnActorBuffResolveDamage += ResolveBuffDamage;
			SingletonObj<EventHub>.I.OnGameobjectReportBuff += OnGameobjectReportBuff;
			SingletonObj<EventHub>.I.OnGameobjectReportArea += OnGameobjectReportArea;
			SingletonObj<EventHub>.I.OnRemoveActorBuff += OnRemoveActorBuff;
		}

		private void OnGameobjectReportArea(SkillNode reportNode, SkillNode inervalNode, Actor sender, AreaEffect area)
		{
			if (BattleEnd || reportNode != this)
			{
				return;
			}
			var pos_triggers = this.GetTrigggerChildNodes<IIntervalPosTrigger>();
			foreach (var trigger in pos_triggers)
			{
				// Only the child that owns the reporting timer fires, at the area's current
				// position; the transform triggers below get the area's transform instead.
				if (trigger == inervalNode)
					trigger.TriggerWithPos(sender, area.transform.position);
			}

			var trans_triggers = this.GetTrigggerChildNodes<IIntervalTransTrigger>();
			foreach (var trigger in trans_triggers)
			{
				if (trigger == inervalNode)
					trigger.TriggerWithTrans(sender, area.transform);
			}
		}

		private void OnGameobjectReportBuff(SkillNode node, SkillNode inervalNode, Actor sender, ActorEffectCtrl buffObj)
		{
			if (BattleEnd || node != this)
			{
				return;
			}
			var pos_triggers = this.GetTrigggerChildNodes<IIntervalPosTrigger>();
			foreach (var trigger in pos_triggers)
			{
				if (trigger == inervalNode)
				{
					trigger.TriggerWithPos(sender, buffObj.transform.position);
				}
			}
			var trans_triggers = this.GetTrigggerChildNodes<IIntervalTransTrigger>();
			foreach (var trigger in trans_triggers)
			{
				if (trigger == inervalNode)
				{
					trigger.TriggerWithTrans(sender, buffObj.transform);
				}
			}
		}

		void OnActorDied(Actor obj, Actor attacker, SkillNode node)
		{
			if (BattleEnd)
			{
				return;
			}
			// One event fires for each buff on the dead actor that this node released. The buff's
			// releaser is the sender and the dead actor is the only target.
			foreach (var buff in obj.Buffs)
			{
				if (buff.ReleaseNode != this)
				{
					continue;
				}
				//触发表示buff被击杀敌人
				var interval_triggers = this.GetTrigggerChildNodes<IActorEventTrigger>();
				foreach (var i in interval_triggers)
				{
					i.TriggerEvent(buff.Releaser, NodeEvent.CausedDamage, new List<Actor>() { obj });
				}
			}
		}

		void OnRemoveActorBuff(ActorBuff obj)
		{
			if (BattleEnd)
			{
				return;
			}
			if (obj.ReleaseNode != this)
			{
				return;
			}
			//buff被移除时触发
			var interval_triggers = this.GetTrigggerChildNodes<IActorEventTrigger>();
			foreach (var i in interval_triggers)
			{
				// Removal of a buff from this node reaches actor event triggers as FailToAdd, with
				// the buff's owner as target.
				i.TriggerEvent(obj.Releaser, NodeEvent.FailToAdd, new List<Actor>() { obj.Owner });
			}
		}
		public override void EndEffect()
		{
			base.EndEffect();
			SingletonObj<EventHub>.I.OnActorBuffResolveDamage -= ResolveBuffDamage;
			SingletonObj<EventHub>.I.OnGameobjectReportBuff -= OnGameobjectReportBuff;
			SingletonObj<EventHub>.I.OnGameobjectReportArea -= OnGameobjectReportArea;
			SingletonObj<EventHub>.I.OnActorDied -= OnActorDied;
			SingletonObj<EventHub>.I.OnRemoveActorBuff -= OnRemoveActorBuff;
		}

	}
}
