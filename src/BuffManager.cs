/*
 * A singleton that decides how a new ActorBuff lands on its owner. It first checks
 * ActorExt.CheckBuffCanAdd, then looks for a conflicting buff with the same table ID. Single-layer
 * buffs are refreshed, replaced or dropped by comparing release node and EffectValue. Stacking
 * buffs are merged into the existing buff as extra layers. Otherwise the buff is attached,
 * activated through SkillManager, given layers and announced. RemoveActorBuff undoes the attach
 * and activation.
 */
using System;
using Swift;

namespace Dradavio
{
    public class BuffManager : SingletonObj<BuffManager>
    {
        /// <summary>
        /// 人物身上添加Buff
        /// </summary>
        public void AddActorBuff(ActorBuff actorBuff, int layer = 1)
        {
            //是否能叠加
            if (!ActorExt.CheckBuffCanAdd(actorBuff.Releaser, actorBuff.Owner, actorBuff.CsvActorBuff.id))
                return;

            //重复Buff处理
            if (CheckActorBuffExit(actorBuff, actorBuff.Owner, out ActorBuff oldBuff))
            {
                //直接消除
                if (actorBuff.MaxLayer == 1)
                {
                    //同一个技能就重置时间
                    if (oldBuff.ReleaseNode == actorBuff.ReleaseNode)
                    {
                        //Buff剩余时间重置
                        if (oldBuff is ActorBuffWithTime beff)
                        {
                            // The new instance is discarded and only the old buff's remaining time
                            // changes. The layer event is still sent with the new instance, not
                            // the old one.
                            beff.ChangeBuffTime(actorBuff.DurationTime);
                            SingletonObj<EventHub>.I.NotifyActorBuffAddLayer(actorBuff.Owner, actorBuff);
                        }
                        return;
                    }
                    else if (actorBuff.EffectValue >= oldBuff.EffectValue)//存在Buff且DamageValue低，则移除旧Buff
                    {
                        // Ties go to the new buff, e.g. old EffectValue 10 and new 10 replaces it.
                        // The code then falls through to attach the new buff.
                        RemoveActorBuff(oldBuff);
                    }
                    //存在Buff且DamageValue更高，则不添加，刷新时间
                    else
                    {
                        if (oldBuff is ActorBuffWithTime beff)
                        {
                            // A weaker buff from another node only extends the stronger old buff's
                            // time.
                            beff.ChangeBuffTime(actorBuff.DurationTime);
                            SingletonObj<EventHub>.I.NotifyActorBuffAddLayer(actorBuff.Owner, actorBuff);
                        }
                        return;
                    }
                }
                //效果可叠加的
                else
                {
                    //同时新老都是轨迹生成的buff  则赋值新的轨迹位置
                    if (actorBuff is ISkillWithPosAndDir newTraumaBuff)
                    {
                        if (oldBuff is ISkillWithPosAndDir oldTraumaBuff)
                        {
                            // The old buff keeps its layers but takes the newest trajectory
                            // position and direction.
                            oldTraumaBuff.pos = newTraumaBuff.pos;
                            oldTraumaBuff.dir = newTraumaBuff.dir;
                        }
                    }

                    // A stacking buff that is already present only gains layers, up to its cap; the
                    // new instance is never attached.
                    AddBuffLayer(oldBuff, actorBuff.DurationTime, layer);
                    return;
                }
            }

            // The starting layer count is limited by GetMaxOverLay, e.g. asking for 5 with MaxLayer 3
            // gives 3.
            layer = layer.SetMax(actorBuff.GetMaxOverLay);

            //挂载到角色身上
            actorBuff.Owner.AddActorBuff(actorBuff);
            //启动技能生效
            SingletonObj<SkillManager>.I.ActiveSkill(actorBuff);

            // Layers are added only after the buff is on the owner and active; the add event comes
            // last.
            actorBuff.AddBuffLayer(layer, actorBuff.DurationTime);

            //抛出
            SingletonObj<EventHub>.I.NotifyOnAddActorBuff(actorBuff);
        }

        public void AddBuffLayer(ActorBuff actorBuff, float duration, int layer)
        {
            // Single-layer buffs ignore extra layers; layers past GetMaxOverLay refresh the buff instead.
            if (actorBuff.MaxLayer == 1) return;
            // Example: cap 5, current 3 layers, 4 requested gives room 2, adds 2 layers and sends
            // 2 to BuffLayerOverflow. With room 0, every requested layer overflows.
            int room = Math.Max(0, actorBuff.GetMaxOverLay - actorBuff.BuffLayer);
            if (room > 0) actorBuff.AddBuffLayer(layer.SetMax(room), duration);
            if (layer > room) actorBuff.BuffLayerOverflow(layer - room, duration);
        }

        /// <summary>
        /// 人物身上移除Buff
        /// </summary>
        public void RemoveActorBuff(ActorBuff buff)
        {
            // Removing a buff that is not on its owner does nothing, so a repeated removal sends
            // no second event.
            if (!buff.Owner.Buffs.Contains(buff)) return;//没得删除
            // Order is detach from owner, stop the skill through SkillManager, then notify.
            buff.Owner.RemoveActorBuff(buff);

            //停止技能生效
            SingletonObj<SkillManager>.I.RemoveSkill(buff);
            SingletonObj<EventHub>.I.NotifyOnRemoveActorBuff(buff);
        }

        /// <summary>
        /// 是否存在冲突的Buff，可叠加--可消除
        /// </summary>
        public bool CheckActorBuffExit(ActorBuff newBuff, Actor owner, out ActorBuff buff)
        {
            // Buffs match by table ID. A single-layer buff matches any releaser. A stacking buff
            // matches when its ReleaseNode is null or equal to the new one. The out value can hold
            // a same-ID stacking buff even when false is returned, so read it only after a true
            // result.
            buff = null;
            foreach (var b in owner.Buffs)
            {
                // Null entries in the owner's list are skipped.
                if (b == null) continue;
                var oldBuff = b;
                //Buff的ID要一致
                if (b.CsvActorBuff.id == newBuff.CsvActorBuff.id)
                {
                    //效果可消除的，BUFF的ID一致即可消除
                    if (oldBuff.MaxLayer == 1)
                    {
                        buff = oldBuff;
                        return true;
                    }
                    //效果可堆叠的
                    else
                    {
                        buff = oldBuff;
                        //没有设置的，也返回有
                        if (oldBuff.ReleaseNode == null) return true;

                        //技能释放者要一致
                        if (oldBuff.ReleaseNode == newBuff.ReleaseNode)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 查询角色身上是否存在Buff
        /// </summary>
        public bool CheckActorBuffExit<T>(Actor actor, out ActorBuff buff)
            where T : ActorBuff
        {
            buff = null;
            foreach (var b in actor.Buffs)
            {
                // Returns the first buff of type T whose Owner is this actor.
                if (b is T bb && bb.Owner == actor)
                {
                    buff = bb;
                    return true;
                }
            }
            return false;
        }
    }
}
