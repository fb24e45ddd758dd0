/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class ADInc : Potion
    {
        public ADInc(int id) : base(id)
        {

        }


    }
}
