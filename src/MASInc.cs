/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class MASInc : Potion
    {
        public MASInc(int id) : base(id)
        {

        }


    }
}
