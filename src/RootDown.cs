/*
 * Reduces a target's SuppliesDurationAddScale by the scaled value on apply and restores it on
 * removal; two instances of 0.25 lower it by 0.5 together.
 */
using UnityEngine;

namespace Dradavio
{
    public class RootDown : BattleEffect
    {
        public RootDown(Actor actor) : base(actor)
        {
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.SuppliesDurationAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.SuppliesDurationAddScale += Property_Value_Divide10000;
        }
    }
}
