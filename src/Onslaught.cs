/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Onslaught : Potion
    {
        public Onslaught(int id) : base(id)
        {

        }


    }
}
