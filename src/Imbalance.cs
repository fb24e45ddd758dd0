/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Imbalance : Potion
    {
        public Imbalance(int id) : base(id)
        {

        }


    }
}
