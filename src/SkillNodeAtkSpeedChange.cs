/*
 * Adds Property_Value / 10000 to a target's AttackSpeedAddScale when applied and subtracts the
 * same on removal; a Property_Value of 2500 gives +0.25.
 */
using UnityEngine;

namespace Dradavio
{
    public class SkillNodeAtkSpeedChange : CharacterSkill
    {
        public SkillNodeAtkSpeedChange(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            // The 10000f divisor makes this a float division, so a Property_Value of 1 yields
            // 0.0001 rather than 0.
            target.AttackSpeedAddScale += Property_Value / 10000f;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.AttackSpeedAddScale -= Property_Value / 10000f;
        }
    }
}
