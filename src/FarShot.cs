/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class FarShot : Potion
    {
        public FarShot(int id) : base(id)
        {

        }


    }
}
