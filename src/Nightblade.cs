/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Nightblade : Potion
    {
        public Nightblade(int id) : base(id)
        {

        }


    }
}
