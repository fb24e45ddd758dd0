/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class AEInc : Potion
    {
        public AEInc(int id) : base(id)
        {

        }
    }
}
