/*
 * Base class for objects used by touch. A collider-enter event naming the owner records the
 * toucher and, if CheckInteract passes, runs InteractEffect. The base effect ends in AfterEffect,
 * which turns interaction off. Collider exit clears the toucher, and chest-open events go to a
 * virtual hook that subclasses override.
 */
using UnityEngine;

namespace Dradavio
{
    public abstract class InteractSkill: MapActorFuncs
    {
        protected Actor onTouchActor;
        /// <summary>
        /// Once false, OnTouch ignores every further touch, and nothing in these classes sets it
        /// back to true.
        /// </summary>
        protected bool canInteract = true;
        public InteractSkill(Actor actor) : base(actor)
        {
        }

        public virtual bool CheckInteract(Actor actor)
        {
            return true;
        }

        /// <summary>
        /// Subclasses that skip this call stay usable after their effect.
        /// </summary>
        public virtual void InteractEffect(Actor actor)
        {
            AfterEffect();
        }

        public virtual void AfterEffect()
        {
            canInteract = false;
        }

        protected virtual void AfterExitTouch(Actor actor)
        {
            onTouchActor = null;
        }

        protected virtual void OnTouch(Actor actor)
        {
            if(actor == null||!canInteract)
                return;
            
            // The toucher is recorded even when CheckInteract fails, so a later confirm or exit
            // still sees it.
            onTouchActor = actor;  
            if (CheckInteract(actor))
            {
                InteractEffect(actor);
            }
        }

        protected override void OnActorTouch(Actor actor1, Actor actor2)
        {
            if (actor1 != Owner)
                return;
            
            OnTouch(actor2);
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnActorColliderExit += I_OnActorColliderExit;
            SingletonObj<EventHub>.I.OnChestOpen += I_OnChestOpen;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnActorColliderExit -= I_OnActorColliderExit;
            SingletonObj<EventHub>.I.OnChestOpen -= I_OnChestOpen;
        }

        private void I_OnActorColliderExit(Actor arg1, Actor arg2)
        {
            if (FreezeMsg)
                return;
            OnExitTouch(arg1, arg2);
        }

        protected virtual void OnExitTouch(Actor actor1, Actor actor2)
        {
            if (actor1 != Owner) return;
            AfterExitTouch(actor2);
        }

        private void I_OnChestOpen(Actor obj)
        {
            if (FreezeMsg)
                return;
            OnChestOpen(obj);
        }

        protected virtual void OnChestOpen(Actor actor)
        {
            
        }

    }
}
