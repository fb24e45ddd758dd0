/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class MultiProjectile : Potion
    {
        public MultiProjectile(int id) : base(id)
        {

        }


    }
}
