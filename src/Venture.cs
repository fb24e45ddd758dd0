/*
 * Potion that, when its effect is added, sets MaxHPIsOne and removes MaxHP − 1 maximum HP, so 9
 * from a MaxHP of 10.
 */
namespace Dradavio
{
    /// <summary>
    /// 险行
    /// </summary>
    public class Venture : Potion
    {
        public Venture(int id) : base(id)
        {
        }

        public override void EffectOnAdd()
        {
            base.EffectOnAdd();
            Owner.MaxHPIsOne = true;
            SingletonObj<ActorManager>.I.ActorLoseMaxHP(Owner, Owner.MaxHP - 1, false);
        }
    }
}
