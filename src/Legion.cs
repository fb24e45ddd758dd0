/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Legion : Potion
    {
        public Legion(int id) : base(id)
        {

        }
    }
}
