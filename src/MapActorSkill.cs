/*
 * Binds a skill to the actor that owns it and forwards global collider-enter events to the virtual
 * OnActorTouch unless FreezeMsg is set. Subscription is made in OnAttach and removed in OnDetach,
 * so overrides of these need the base calls to keep the hook.
 */
using UnityEngine;

namespace Dradavio
{
    public abstract class MapActorSkill : Skill
    {
        public Actor Owner;

        public MapActorSkill(Actor actor)
        {
            this.Owner = actor;
        }

        public override bool CanDamageTarget(Actor target)
        {
            return Owner.IsEnemy(target);
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnActorColliderEnter += I_OnActorColliderEnter;
        }
        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnActorColliderEnter -= I_OnActorColliderEnter;
        }

        protected virtual void OnActorTouch(Actor actor, Actor by)
        {
        }

        private void I_OnActorColliderEnter(Actor arg1, Actor arg2)
        {
            if (FreezeMsg)
                return;
            OnActorTouch(arg1,arg2);
        }

    }
}
