/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class HeavyHilt : Potion
    {
        public HeavyHilt(int id) : base(id)
        {

        }


    }
}
