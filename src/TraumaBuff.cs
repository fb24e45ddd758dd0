/*
 * A stacking abnormal buff that carries a trajectory position and direction, which BuffManager
 * overwrites when a newer trauma buff stacks onto it. Before layers are added, it announces an
 * outburst and makes every attached TraumaBuff on the owner release its damage while the owner is
 * not dead.
 */
using UnityEngine;
using DG.Tweening;

namespace Dradavio
{
    public class TraumaBuff : AbnormalBuff, ISkillWithPosAndDir
    {
        private int perlayerDamage;
        public bool UnDefine { get; set; } = true;

        public TraumaBuff(Actor owner) : base(owner)
        {
        }

        #region ISkillWithPosAndDir

        public Vector3 pos { get; set; }
        public Vector3 dir { get; set; }

        #endregion

        public override void InitSkillNode(SkillNode releaseNode)
        {
            base.InitSkillNode(releaseNode);

            EffectValue = releaseNode.Damage;
        }

        protected override void BeforeAddBuffLayerAct()
        {
            base.BeforeAddBuffLayerAct();
            SingletonObj<EventHub>.I.NotifyOnSkillBuffOutburst(this);
            // Iterates a copy, so changes to the owner's buffs during release do not affect the
            // loop.
            var buffs = Owner.Buffs.ToArray();
            foreach (var item in buffs)
            {
                // The owner's state is checked again for each buff, so releases stop once the
                // owner is dead.
                if (item.Attach && Owner.State != ActorState.Dead)
                {
                    if (item is TraumaBuff traumaBuff)
                    {
                        traumaBuff.Release();
                    }
                }
            }
        }

        public void Release()
        {
            SkillHitWrap skillHitWrap = ObjectPool<SkillHitWrap>.I.Get();
            skillHitWrap.Init(Releaser, Owner, this);
            skillHitWrap.hitPos = Owner.Pos.ToV3();
            // Damage is reported through the hub as layers times node damage, e.g. 4 layers × 5
            // gives 20. The pooled hit wrap is returned straight after.
            SingletonObj<EventHub>.I.NotifyOnActorBuffResolveDamage(ReleaseNode, Releaser, Owner, BuffLayer * ReleaseNode.Damage);
            ObjectPool<SkillHitWrap>.I.Release(skillHitWrap);
        }
    }
}
