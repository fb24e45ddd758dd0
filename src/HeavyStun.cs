/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class HeavyStun : Potion
    {
        public HeavyStun(int id) : base(id)
        {

        }


    }
}
