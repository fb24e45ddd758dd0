/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class ColdInc : Potion
    {
        public ColdInc(int id) : base(id)
        {

        }


    }
}
