/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class DualWield : Potion
    {
        public DualWield(int id) : base(id)
        {

        }


    }
}
