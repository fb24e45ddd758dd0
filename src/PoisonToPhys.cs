/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class PoisonToPhys : Potion
    {
        public PoisonToPhys(int id) : base(id)
        {

        }


    }
}
