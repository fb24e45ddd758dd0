/*
 * Adjusts the owner's SameNodeCapacityAdd by the scaled value truncated to int, and asks the
 * EventHub to recheck brain capacity after each change so that attach and detach take effect
 * immediately.
 */
namespace Dradavio
{
    public class TypePenalty : CharacterSkill
    {
        public TypePenalty(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.SameNodeCapacityAdd += (int)Property_Value_Divide10000;
            
            SingletonObj<EventHub>.I.NotifyOnCheckBrainCapacity();
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.SameNodeCapacityAdd -= (int)Property_Value_Divide10000;
            
            SingletonObj<EventHub>.I.NotifyOnCheckBrainCapacity();
        }
    }
}
