/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class DurationInc : Potion
    {
        public DurationInc(int id) : base(id)
        {

        }


    }
}
