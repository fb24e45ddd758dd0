/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class ColdSnap : Potion
    {
        public ColdSnap(int id) : base(id)
        {

        }


    }
}
