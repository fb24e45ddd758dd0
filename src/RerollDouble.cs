/*
 * Raises the owner's RerollAddScale by the scaled value on attach and lowers it by the same amount
 * on detach; adding 1.0 to 0 gives 1.0.
 */
using UnityEngine;

namespace Dradavio
{
    public class RerollDouble : BattleEffect
    {
        public RerollDouble(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.RerollAddScale += Property_Value_Divide10000;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.RerollAddScale -= Property_Value_Divide10000;
        }
    }
}
