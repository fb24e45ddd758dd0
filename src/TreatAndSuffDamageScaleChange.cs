/*
 * Moves the owner's SufferDamageAddScale and ExTreatAddScale together by Property_Value / 10000 on
 * attach and back on detach. A Property_Value of 2000 adds 0.2 to each, and a negative value
 * lowers both.
 */
using UnityEngine;

namespace Dradavio
{
    public class TreatAndSuffDamageScaleChange : CharacterSkill
    {
        public TreatAndSuffDamageScaleChange(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.SufferDamageAddScale += Property_Value / 10000f;
            Owner.ExTreatAddScale += Property_Value / 10000f;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.SufferDamageAddScale -= Property_Value / 10000f;
            Owner.ExTreatAddScale -= Property_Value / 10000f;
        }
        
    }
}
