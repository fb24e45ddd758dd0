/*
 * A chest that needs a door key. CheckInteract accepts only the current player while they hold at
 * least one key. InteractEffect plays the open animation, spends one key and disables interaction.
 * A chest-open event naming this owner removes the actor.
 */
using UnityEngine;

namespace Dradavio
{
    public class ChestBoxNeedKey : InteractNeedConfirm
    {
        public ChestBoxNeedKey(Actor actor) : base(actor)
        {
        }

        /// <summary>
        /// 判断是否可以交互
        /// </summary>
        public override bool CheckInteract(Actor actor)
        {
            // With zero keys this returns false for the player too, so nothing is spent.
            return actor == Player.GetPlayer() && Player.GetPlayer().DoorKey > 0;
        }

        public override void InteractEffect(Actor actor)
        {
            AnimationDradavio.AnimationStatesManager.Ins.SetMachineState(Owner.UID, AnimationDradavio.AnimationStateName.Active, null, 0f);
            GameCore.I.Get<PlayerManager>().ConsumeDoorKey(1);
            base.InteractEffect(actor);
        }

        public override void OnAttach()
        {
            SingletonObj<EventHub>.I.OnChestOpen += OnChestOpen;
        }

        /// <summary>
        /// Chest-open events reach every subscriber, so the Owner test makes sure only the chest
        /// that was named is removed.
        /// </summary>
        private void OnChestOpen(Actor actor)
        {
            if (actor != Owner)
            {
                return;
            }
            SingletonObj<ActorManager>.I.RemoveActor(actor, "Die");
        }

        public override void OnDetach()
        {
            // base.OnDetach unhooks the base classes' handlers and cancels pending time tasks
            // through Skill.
            base.OnDetach();
            SingletonObj<EventHub>.I.OnChestOpen -= OnChestOpen;
        }
    }
}
