/*
 * Sets the owner's BanTreat flag while attached and clears it on detach; it is a plain flag rather
 * than a counter, so any detach clears it.
 */
using UnityEngine;

namespace Dradavio
{
    public class NoGeneration : BattleEffect
    {
        public NoGeneration(Actor actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.BanTreat = true;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.BanTreat = false;
        }
    }
}
