/*
 * Shrinks a target's AuraRangeAddScale by the scaled value when the attribute is applied and adds
 * the same amount back when it is removed, leaving the target as it was.
 */
using UnityEngine;

namespace Dradavio
{
    public class LungDown : BattleEffect
    {
        public LungDown(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);

            target.AuraRangeAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.AuraRangeAddScale += Property_Value_Divide10000;
        }
    }
}
