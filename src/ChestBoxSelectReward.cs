/*
 * A chest any Player can open by touch. InteractEffect plays the open animation and sound and
 * disables further use. A later chest-open event naming this owner removes it as dead.
 */
using UnityEngine;

namespace Dradavio
{
    public class ChestBoxSelectReward : InteractSkill
    {
        public ChestBoxSelectReward(Actor actor) : base(actor)
        {
        }

        public override void InteractEffect(Actor actor)
        {
            AnimationDradavio.AnimationStatesManager.Ins.SetMachineState(Owner.UID, AnimationDradavio.AnimationStateName.Active, null, 0f);
            SoundManager.Instance.PlaySE("chestopen", false);
            base.InteractEffect(actor);
        }

        public override bool CheckInteract(Actor actor)
        {
            return actor is Player;
        }

        protected override void OnChestOpen(Actor actor)
        {
            // The event reaches every chest, so each one checks that it is the one named.
            if (actor != Owner)
            {
                return;
            }
            
            SingletonObj<ActorManager>.I.RemoveActor(actor, "Die");
        }
    }
}
