/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Domino : Potion
    {
        public Domino(int id) : base(id)
        {

        }
    }
}
