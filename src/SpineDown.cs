/*
 * Changes the owner's SpineExBrainCapacity by the scaled value truncated to int, then asks the
 * EventHub to recheck brain capacity so the new value takes effect at once; detach reverses both
 * steps.
 */
using UnityEngine;

namespace Dradavio
{
    public class SpineDown : BattleEffect
    {
        public SpineDown(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.SpineExBrainCapacity += (int)Property_Value_Divide10000;
            SingletonObj<EventHub>.I.NotifyOnCheckBrainCapacity();
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.SpineExBrainCapacity -= (int)Property_Value_Divide10000;
            SingletonObj<EventHub>.I.NotifyOnCheckBrainCapacity();
        }
    }
}
