/*
 * Reduces a target's AttackSpeedAddScale by the scaled value while applied and returns it on
 * removal; for example, 0.1 takes a 0.3 scale to 0.2 and back.
 */
using UnityEngine;

namespace Dradavio
{
    public class RateDown : BattleEffect
    {
        public RateDown(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.AttackSpeedAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);

            target.AttackSpeedAddScale += Property_Value_Divide10000;
        }
    }
}
