/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class IceBreaker : Potion
    {
        public IceBreaker(int id) : base(id)
        {

        }


    }
}
