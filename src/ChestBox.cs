/*
 * A chest that opens on confirmation. It sets the owner's animation to Active and, through the
 * base call, blocks further interaction. Its chest-open handler is empty, so the chest actor stays
 * on the map.
 */
using UnityEngine;

namespace Dradavio
{
    public class ChestBox : InteractNeedConfirm
    {
        public ChestBox(Actor actor) : base(actor)
        {
        }

        public override void InteractEffect(Actor actor)
        {
            AnimationDradavio.AnimationStatesManager.Ins.SetMachineState(Owner.UID, AnimationDradavio.AnimationStateName.Active, null, 0f);
            base.InteractEffect(actor);
        }

        protected override void OnChestOpen(Actor actor)
        {
        }
    }
}
