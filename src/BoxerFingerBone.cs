/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class BoxerFingerBone : Potion
    {
        public BoxerFingerBone(int id) : base(id)
        {

        }
    }
}
