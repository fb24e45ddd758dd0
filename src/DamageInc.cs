/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class DamageInc : Potion
    {
        public DamageInc(int id) : base(id)
        {

        }


    }
}
