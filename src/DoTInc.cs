/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class DoTInc : Potion
    {
        public DoTInc(int id) : base(id)
        {

        }


    }
}
