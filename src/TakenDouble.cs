/*
 * Raises a target's SufferDamageAddScale by the scaled value when applied and lowers it by the
 * same amount on removal; a value of 1.0 adds a full 1.0 to the scale.
 */
using UnityEngine;

namespace Dradavio
{
    public class TakenDouble : CharacterSkill
    {
        public TakenDouble(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.SufferDamageAddScale += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.SufferDamageAddScale -= Property_Value_Divide10000;
        }
    }
}
