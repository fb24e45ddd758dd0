/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Machine : Potion
    {
        public Machine(int id) : base(id)
        {

        }


    }
}
