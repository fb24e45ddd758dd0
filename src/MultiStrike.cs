/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class MultiStrike : Potion
    {
        public MultiStrike(int id) : base(id)
        {

        }


    }
}
