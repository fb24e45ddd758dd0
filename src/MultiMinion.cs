/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class MultiMinion : Potion
    {
        public MultiMinion(int id) : base(id)
        {

        }


    }
}
