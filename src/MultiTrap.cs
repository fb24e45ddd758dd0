/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class MultiTrap : Potion
    {
        public MultiTrap(int id) : base(id)
        {

        }


    }
}
