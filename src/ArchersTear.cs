/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class ArchersTear : Potion
    {
        public ArchersTear(int id) : base(id)
        {

        }


    }
}
