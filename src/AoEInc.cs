/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class AoEInc : Potion
    {
        public AoEInc(int id) : base(id)
        {

        }


    }
}
