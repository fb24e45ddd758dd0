/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Guardian : Potion
    {
        public Guardian(int id) : base(id)
        {

        }


    }
}
