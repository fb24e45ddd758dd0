/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class MinionSpd : Potion
    {
        public MinionSpd(int id) : base(id)
        {

        }


    }
}
