/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class LoneMessenger : Potion
    {
        public LoneMessenger(int id) : base(id)
        {

        }


    }
}
