/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class PointBlank : Potion
    {
        public PointBlank(int id) : base(id)
        {

        }


    }
}
