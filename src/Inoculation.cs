/*
 * Potion that costs the player one max HP and enables chaining to self, and that can only be added
 * while max HP is above 1.
 */
namespace Dradavio
{
    public class Inoculation : Potion
    {
        public Inoculation(int id) : base(id)
        {

        }

        public override bool CanAdd
        {
            get
            {
                // Example: MaxHP 1 is rejected and MaxHP 2 is accepted, so after the one-point
                // loss in EffectOnAdd at least 1 remains; this check also runs before each stack.
                return base.CanAdd && Owner.MaxHP > 1;//至少有2点而上血限才能加药剂
            }
        }

        public override void EffectOnAdd()
        {
            base.EffectOnAdd();
            SingletonObj<ActorManager>.I.ActorLoseMaxHP(Owner, 1, false);
            // Set on every add; repeated stacks keep it true.
            Owner.CanChainSelf = true;
        }
    }
}
