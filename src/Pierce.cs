/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Pierce : Potion
    {
        public Pierce(int id) : base(id)
        {

        }


    }
}
