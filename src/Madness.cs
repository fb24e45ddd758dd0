/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Madness : Potion
    {
        public Madness(int id) : base(id)
        {

        }


    }
}
