/*
 * A damage-over-time abnormal buff that ticks every 0.25 s. Each tick deals the release node's
 * damage multiplied by the layer count carried in that tick's data. When the owner dies and the
 * player has DotInfect, the layers that still have time left are copied onto living enemies of the
 * player within 5 m, each with its own remaining time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class DotBuff : AbnormalBuff
    {
        public DotBuff(Actor actor) : base(actor)
        {
            Interval = .25f;
        }

        public override void InitSkillNode(SkillNode releaseNode)
        {
            base.InitSkillNode(releaseNode);

            // EffectValue is what BuffManager compares when two single-layer buffs collide.
            EffectValue = ReleaseNode.Damage;
        }
        protected override void IntervalTimeEndEffect(SkillTaskDataWrap dataWrap)
        {
            base.IntervalTimeEndEffect(dataWrap);
            if (ReleaseNode != null)
            {
                // 由于溅射buff层数变化，则每次触发伤害要根据layer计算
                ReleaseNode.ResolvesDamage(Releaser, Owner, ReleaseNode.Damage * dataWrap.layer);
            }
        }

        #region 始终相关

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnActorDied += OnActorDied;
        }

        private void OnActorDied(Actor actor, Actor attacker, SkillNode node)
        {
            //只要自己死亡，就传递
            if (actor != Owner || !ReleaseNode.Effecting || BattleEnd) return;

            //判定玩家拥有这个被动
            Player p = Player.GetPlayer();
            if (actor.Map == null || p == null || !p.DotInfect) return;

            var time = GetBuffRemainTime();//剩余时间

            List<KeyValuePair<float, int>> remainTimeAndLayer = new List<KeyValuePair<float, int>>();

            foreach (var item in WrapList)
            {
                // Each WrapList entry pairs a task ID with its data; the remaining time is read
                // per task, so layers with different timers spread separately.
                var re = SkillTimeEX.CheckTaskRemainTime(this, item.Item1);
                if (re < 0.25f)//剩余时间少于0.25秒的层就不传递
                {
                    continue;
                }
                remainTimeAndLayer.Add(new KeyValuePair<float, int>(re, item.Item2.layer));
            }

            //5米内的敌人
            IEnumerable<Actor> actorsInRange = actor.GetActorsInRange(5f, false, a => p.IsEnemy(a));
            // Example: layers with 1.2 s and 0.1 s left spread only the 1.2 s layer.
            foreach (Actor item in actorsInRange)
            {
                if (item.IsDead()) continue;

                ActorBuff buff = null;

                foreach (var pair in remainTimeAndLayer)
                {
                    // The first surviving pair creates the buff with its own time and layer count.
                    // Later pairs go through AddBuffLayer, which applies the cap and overflow
                    // rules.
                    if (buff == null)
                    {
                        //添加时间一样的Debuff
                        buff = ReleaseNode.CreateAndAddBuff(CsvActorBuff.id, item, Releaser, pair.Key, MaxLayer, pair.Value);
                    }
                    else
                    {
                        SingletonObj<BuffManager>.I.AddBuffLayer(buff, pair.Key, pair.Value);
                    }
                }
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnActorDied -= OnActorDied;
        }

        #endregion
    }
}
