/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Charging : Potion
    {
        public Charging(int id) : base(id)
        {

        }


    }
}
