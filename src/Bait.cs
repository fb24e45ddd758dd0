/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Bait : Potion
    {
        public Bait(int id) : base(id)
        {

        }


    }
}
