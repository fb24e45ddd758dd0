/*
 * An area skill tied to FollowTrans. Besides the base subscriptions, it listens for the removal of
 * actor objects, released bullets, area objects and buff effect objects. When the removed object's
 * transform is FollowTrans, it asks SkillManager to remove itself, so the aura ends together with
 * whatever it follows.
 */
using UnityEngine;

namespace Dradavio
{
    public class AreaSkillAura : AreaSkill
    {
        public override void OnAttach()
        {
            base.OnAttach();
            // These four extra handlers are removed again in OnDetach, after the base
            // unsubscriptions.
            SingletonObj<EventHub>.I.OnActorObjDestory += OnActorObjDestory;
            SingletonObj<EventHub>.I.OnBulletReleased += OnBulletReleased;
            SingletonObj<EventHub>.I.OnRemoveAreaObj += OnRemoveAreaObj;
            SingletonObj<EventHub>.I.OnRemoveActorBuffObj += OnRemoveActorBuffObj;
        }

        void OnRemoveActorBuffObj(ActorEffectCtrl obj)
        {
            if (BattleEnd) return; //战斗结束不做动作
            // Compares by transform reference, so only the exact object being followed ends the
            // aura.
            if (FollowTrans == obj.transform)
            {
                SingletonObj<SkillManager>.I.RemoveAreaSkill(this);
            }
        }

        void OnRemoveAreaObj(AreaEffect obj)
        {
            if (BattleEnd) return; //战斗结束不做动作
            if (FollowTrans == obj.transform)
            {
                SingletonObj<SkillManager>.I.RemoveAreaSkill(this);
            }
        }

        void OnBulletReleased(BulletObj obj)
        {
            if (BattleEnd) return; //战斗结束不做动作
            // A released bullet that carried the aura ends it, just as a destroyed actor or area
            // object does.
            if (FollowTrans == obj.transform)
            {
                SingletonObj<SkillManager>.I.RemoveAreaSkill(this);
            }
        }

        void OnActorObjDestory(ActorObj obj)
        {
            if (BattleEnd) return; //战斗结束不做动作
            if (FollowTrans == obj.transform)
            {
                SingletonObj<SkillManager>.I.RemoveAreaSkill(this);
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnActorObjDestory -= OnActorObjDestory;
            SingletonObj<EventHub>.I.OnBulletReleased -= OnBulletReleased;
            SingletonObj<EventHub>.I.OnRemoveAreaObj -= OnRemoveAreaObj;
            SingletonObj<EventHub>.I.OnRemoveActorBuffObj -= OnRemoveActorBuffObj;
        }
    }
}
