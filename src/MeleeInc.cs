/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class MeleeInc : Potion
    {
        public MeleeInc(int id) : base(id)
        {

        }

    }
}
