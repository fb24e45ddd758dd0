/*
 * Turns touch-to-use into touch-then-confirm. A touch only records the actor. The effect runs when
 * the global interact event arrives while that actor is recorded and passes CheckInteract. Leaving
 * the collider clears the record through InteractSkill.
 */
using UnityEngine;

namespace Dradavio
{
    public class InteractNeedConfirm: InteractSkill
    {
        public InteractNeedConfirm(Actor actor) : base(actor)
        {
        }
        protected override void OnTouch(Actor actor)
        {
            if(actor == null||!canInteract)
                return;
            onTouchActor = actor;
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnInteract+=I_OnInteract;
        }
        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnInteract-=I_OnInteract;
        }

        private void I_OnInteract()
        {
            if (FreezeMsg)
                return;
            OnInteract();
        }

        protected virtual void OnInteract()
        {
            // Without a recorded toucher the interact event is ignored, so confirming away from
            // the object does nothing.
            if(onTouchActor == null || !canInteract)
                return;
            if (!CheckInteract(onTouchActor))
            {
                return;
            }
            InteractEffect(onTouchActor);
        }
    }
}
