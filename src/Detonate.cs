/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Detonate : Potion
    {
        public Detonate(int id) : base(id)
        {

        }


    }
}
