/*
 * Adds the configured value, truncated to an int, to the owner's BellyExBrainCapacity and raises
 * OnCheckBrainCapacity so brain capacity limits are rechecked; detaching reverses both steps.
 */
using UnityEngine;

namespace Dradavio 
{
    ///  <summary>
    /// 肚子惩罚 降低大脑额外容量
    /// </summary>
    public class BellyDown : BattleEffect
    {
        public BellyDown(Actor actor) : base(actor)
        {
           
        }

        public override void OnAttach()
        {
            base.OnAttach();
            // The cast truncates: value 25000 gives 2, and any value under 10000 gives 0.
            Owner.BellyExBrainCapacity += (int)Property_Value_Divide10000;
            SingletonObj<EventHub>.I.NotifyOnCheckBrainCapacity();
        }

        public override void OnDetach()
        {
            base.OnDetach();
            Owner.BellyExBrainCapacity -= (int)Property_Value_Divide10000;
            SingletonObj<EventHub>.I.NotifyOnCheckBrainCapacity();
        }
    }
}
