/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Ghost : Potion
    {
        public Ghost(int id) : base(id)
        {

        }


    }
}
