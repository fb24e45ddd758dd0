/*
 * Slows the owner by subtracting the scaled value from ExtraSpeedAddScale on attach and adding it
 * back on detach, so the net change after both is zero.
 */
using UnityEngine;

namespace Dradavio
{
    public class MoveDown : BattleEffect
    {
        public MoveDown(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
           Owner.ExtraSpeedAddScale -= Property_Value_Divide10000; 
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.ExtraSpeedAddScale += Property_Value_Divide10000;
        }
    }
}
