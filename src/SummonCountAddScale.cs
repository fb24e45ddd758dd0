/*
 * The positive counterpart of MinionDown: raises a target's SummonCountAddScale by the scaled
 * value on apply and lowers it on removal; two instances of 0.5 give 1.0.
 */
using UnityEngine;

namespace Dradavio
{
    public class SummonCountAddScale : CharacterSkill
    {
        public SummonCountAddScale(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.SummonCountAddScale += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.SummonCountAddScale -= Property_Value_Divide10000;
        }
    }
}
