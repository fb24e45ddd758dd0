/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class ColdToFire : Potion
    {
        public ColdToFire(int id) : base(id)
        {

        }


    }
}
