/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class IronGrip : Potion
    {
        public IronGrip(int id) : base(id)
        {

        }


    }
}
