/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class MinionPoisonToFire : Potion
    {
        public MinionPoisonToFire(int id) : base(id)
        {

        }


    }
}
