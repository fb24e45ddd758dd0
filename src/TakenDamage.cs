/*
 * Increases the owner's SufferDamageAdd by the scaled value truncated to int on attach and removes
 * the same int on detach; 4.6 adds 4.
 */
using UnityEngine;

namespace Dradavio
{
    public class TakenDamage : BattleEffect
    {
        public TakenDamage(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.SufferDamageAdd += (int)Property_Value_Divide10000;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.SufferDamageAdd -= (int)Property_Value_Divide10000;
        }
    }
}
