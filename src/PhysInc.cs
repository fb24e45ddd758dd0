/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class PhysInc : Potion
    {
        public PhysInc(int id) : base(id)
        {

        }


    }
}
