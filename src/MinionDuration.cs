/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class MinionDuration : Potion
    {
        public MinionDuration(int id) : base(id)
        {

        }


    }
}
