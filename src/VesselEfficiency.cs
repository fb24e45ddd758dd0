/*
 * Adds the scaled value to a target's EfficiencyAddScaleWhenChildNoSolt when applied and subtracts
 * it on removal, so the target returns to its prior value.
 */
using UnityEngine;

namespace Dradavio
{
    public class VesselEfficiency : CharacterSkill
    {
        public VesselEfficiency(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.EfficiencyAddScaleWhenChildNoSolt += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.EfficiencyAddScaleWhenChildNoSolt -= Property_Value_Divide10000;
        }
    }
}
