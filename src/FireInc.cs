/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class FireInc : Potion
    {
        public FireInc(int id) : base(id)
        {

        }


    }
}
