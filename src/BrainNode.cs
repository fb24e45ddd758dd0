/*
 * Runs repeating timers for child nodes. A child whose interval is above zero gets a pooled
 * NodeCount when attached. UpDate counts each timer down, and when one reaches zero it restarts
 * that timer and fires the child's INoActorTrigger for the player. Detaching returns the counter
 * to the pool, and ClearCount restarts every counter.
 */
using System;
using System.Collections.Generic;

namespace Dradavio
{
	public class BrainNode : SkillNode,IUpdateNode
	{
		public BrainNode()
		{
			this.IsConnectWithBrain = true;
		}
		private Dictionary<SkillNode, NodeCount> CountDic = new Dictionary<SkillNode, NodeCount>();
		public override void AttachChildNode(SkillNode child)
		{
			base.AttachChildNode(child);
			if (child.GetInterval(this.Player) > 0)
			{
				this.CountDic[child] = ObjectPool<NodeCount>.I.Get();
				var node_interval = child.GetInterval(this.Player);
				this.CountDic[child].Count = node_interval;
				this.CountDic[child].interval = node_interval;
			}
		}

		public override void DetachFromChildNode(SkillNode child)
		{
			base.DetachFromChildNode(child);
			NodeCount count;
			if (this.CountDic.TryGetValue(child, out count))
			{
				ObjectPool<NodeCount>.I.Release(count);
			}
			CountDic.Remove(child);
		}

		public void UpDate(float deltaTime)
		{
			if (this.Player == null||this.Player.IsDead())
			{
				return;
			}
			foreach (var i in this.CountDic)
			{
				var node_interval = i.Key.GetInterval(this.Player);
				if (i.Value.interval != node_interval)
				{
					// Intervals are read every frame. A change keeps the same fraction of time
					// left: 1.5 of 3 seconds left becomes 3 of 6.
					i.Value.Count = i.Value.Count / i.Value.interval * node_interval;
					i.Value.interval = node_interval;
				}
				i.Value.Count -= deltaTime;
				if (i.Value.Count <= 0)
				{
					// The timer restarts at a full interval and drops any overshoot, so a child
					// fires at most once per call.
					i.Value.Count = node_interval;
					i.Value.interval = node_interval;
					var noTrigger = (i.Key as INoActorTrigger);
					if (noTrigger != null)
						noTrigger.Trigger(this.Player);
				}
			}
		}

		public void ClearCount()
		{
			if (this.Player == null||this.Player.IsDead())
			{
				return;
			}
			foreach (var x in this.CountDic)
			{
				var node_interval = x.Key.GetInterval(this.Player);
				x.Value.Count = node_interval;
				x.Value.interval = node_interval;
			}
		}

		public BrainUnEffectReason UnEffectReason;
		public List<BrainUnEffectReason> UnEffectReasons = new List<BrainUnEffectReason>();

	}

}
