/*
 * Sets the owner's FobidRollNode flag on attach and clears it on detach; being a flag rather than
 * a count, one detach clears it.
 */
using UnityEngine;

namespace Dradavio
{
    public class RefreshDisable : CharacterSkill
    {
        public RefreshDisable(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.FobidRollNode = true;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.FobidRollNode = false;
        }
    }
}
