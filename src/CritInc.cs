/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class CritInc : Potion
    {
        public CritInc(int id) : base(id)
        {

        }


    }
}
