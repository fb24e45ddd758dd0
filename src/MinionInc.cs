/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class MinionInc : Potion
    {
        public MinionInc(int id) : base(id)
        {

        }


    }
}
