/*
 * Raises a target's IndirectTriggerMissProbability by the scaled value while applied and lowers it
 * by the same amount on removal; several instances add together.
 */
using UnityEngine;

namespace Dradavio
{
    public class NerveDown : BattleEffect
    {
        public NerveDown(Actor actor) : base(actor)
        {
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);

            target.IndirectTriggerMissProbability += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);

            target.IndirectTriggerMissProbability -= Property_Value_Divide10000;
        }
    }
}
