/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Cadence : Potion
    {
        public Cadence(int id) : base(id)
        {

        }


    }
}
