/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class AilmentInc : Potion
    {
        public AilmentInc(int id) : base(id)
        {

        }


    }
}
