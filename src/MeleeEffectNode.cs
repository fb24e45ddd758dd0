/*
 * Starts melee attacks and resolves their hits. Each Effect overload releases the skill, picks a
 * position and direction, and raises a melee attack event on EventHub. Hits come back through
 * OnMeleeHitActors, which forwards them, fires hit triggers and deals damage to the actors this
 * node can hit.
 */
using System.Linq;
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
	//作为一个效果 可以供触发器和buff调用
	// 打出伤害 
	public class MeleeEffectNode : SkillEffectNode, INoActorEffect, IActorEffect, IEffectWithPos
	{
		#region Property
		public float Angle;
		#endregion
		#region setCsvData
		// 设置Csv里面的数据
		protected override void SetCsvData_Internal(CsvSkillNode csv, SRandom srand)
		{
			base.SetCsvData_Internal(csv, srand);
			Angle = csv.GetFanAngle(this, srand);
		}
		#endregion

		public void Effect(Actor sender)
		{
			// A null list selects the target-list overload, which replaces it with the sender
			// alone and attacks at the sender's position.
			Effect(sender, null);
		}

		public void Effect(Actor sender, IList<Actor> targtes)
		{
			//如果触发器没有目标 给自己
			if (targtes == null)
			{
				targtes = new List<Actor>() { sender };
			}

			var room = MapSceneManager.CurMapScene.MapRoomData;

			this.ReleaseSkill(sender);

			foreach (var target in targtes)
			{
				// CSV entry 38 skips the direction lookup and always uses the up vector.
				if (this.CsvSkillNode.entry != 38)
					Effect(sender, target, target.Pos.ToV3(),
					room.GetAttackDir(sender, target.Pos.ToV3(), this.CsvSkillNode.attacklogic, null, (a) => a != target));
				else
				{
					Effect(sender, target, target.Pos.ToV3(), Vector2.up);
				}
			}
		}

		public void Effect(Actor sender, Vector3 pos)
		{
			this.ReleaseSkill(sender);
			//找出可以攻击的人
			var map = MapSceneManager.CurMapScene.MapRoomData;
			if (this.CsvSkillNode.entry != 38)
				Effect(sender, sender, pos, map.GetAttackDir(sender, pos, this.CsvSkillNode.attacklogic, null));
			else
				Effect(sender, sender, pos, Vector2.up);
		}

		private void Effect(Actor sender, Actor follow, Vector3 pos, Vector3 dir)
		{
			if (BattleEnd || !MapSceneManager.CurMapScene.CheckMeleeCanAdd(this))
			{
				return;
			}

			// A zero direction is replaced by up, so the event always carries a non-zero
			// direction.
			if (dir == Vector3.zero)
			{
				dir = Vector3.up;
			}
			var map = MapSceneManager.CurMapScene.MapRoomData;
			SingletonObj<EventHub>.I.NotifyMeleeAttack(this, sender, dir, pos);
			// Entry 37 sends a second attack in the opposite direction from the same position.
			if (this.CsvSkillNode.entry == 37)
			{
				SingletonObj<EventHub>.I.NotifyMeleeAttack(this, sender, -dir, pos);
			}
		}

		public override void StartEffect()
		{
			base.StartEffect();
			SingletonObj<EventHub>.I.OnMeleeHitActors += OnMeleeHitActors;
		}

		private void OnMeleeHitActors(MeleeEffectNode node, Actor atker, List<Actor> targets)
		{
			if (node != this)
			{
				return;
			}
			// The skill-node hit event gets every reported actor. Triggers and damage only get
			// those that pass CanHitActor, and triggers fire first.
			SingletonObj<EventHub>.I.NotifyOnSkillNodeHitActors(node, atker, targets);
			var vaildTargets = targets.Where(a => this.CanHitActor(atker, a)).ToList();
			//释放trigger形态的IActorTrigger
			var actor_triggers = this.GetTrigggerChildNodes<IActorEventTrigger>();
			foreach (var i in actor_triggers)
			{
				i.TriggerEvent(atker, NodeEvent.Hit, vaildTargets);
			}
			foreach (var target in vaildTargets)
			{
				this.ResolvesDamage(atker, target);
				SoundManager.Instance.PlayHitSE(this, target);
			}
		}

		public override void EndEffect()
		{
			base.EndEffect();
			SingletonObj<EventHub>.I.OnMeleeHitActors -= OnMeleeHitActors;
		}
	}
}
