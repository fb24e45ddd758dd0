/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class AcidInc : Potion
    {
        public AcidInc(int id) : base(id)
        {

        }
    }
}
