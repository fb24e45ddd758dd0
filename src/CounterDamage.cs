/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class CounterDamage : Potion
    {
        public CounterDamage(int id) : base(id)
        {

        }


    }
}
