/*
 * Potion that adds 1 max HP through ActorManager on every add, without calling the base
 * EffectOnAdd.
 */
namespace Dradavio
{
    public class LifeInc : Potion
    {
        public LifeInc(int id) : base(id)
        {

        }

        public override void EffectOnAdd()
        {
            SingletonObj<ActorManager>.I.ActorAddMaxHP(Owner, 1, true);
        }
    }
}
