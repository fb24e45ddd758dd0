/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Blitzkrieg : Potion
    {
        public Blitzkrieg(int id) : base(id)
        {

        }


    }
}
