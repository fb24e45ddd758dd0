/*
 * The positive counterpart of PhaseDown: adds the scaled value to the owner's PhaseTimeAddScale on
 * attach and removes it on detach.
 */
using UnityEngine;

namespace Dradavio
{
    public class PhaseTimeAddScale : CharacterSkill
    {
        public PhaseTimeAddScale(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.PhaseTimeAddScale += Property_Value_Divide10000;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.PhaseTimeAddScale -= Property_Value_Divide10000;
        }
    }
}
