/*
 * Potion that, on every add, applies the base effect and then raises the player's SufferDamageAdd
 * by one.
 */
namespace Dradavio
{
    public class BloodRage : Potion
    {
        public BloodRage(int id) : base(id)
        {

        }

        public override void EffectOnAdd()
        {
            base.EffectOnAdd();

            Owner.SufferDamageAdd += 1;
        }
    }
}
