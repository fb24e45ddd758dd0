/*
 * Lowers the owner's ExRecycleCellNummAddScale by the scaled value on attach and restores the same
 * amount on detach, so stacked instances each remove only their share.
 */
using UnityEngine;

namespace Dradavio
{
    public class RecycleDown : BattleEffect
    {
        public RecycleDown(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.ExRecycleCellNummAddScale -= Property_Value_Divide10000; 
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.ExRecycleCellNummAddScale += Property_Value_Divide10000;
        }
    }
}
