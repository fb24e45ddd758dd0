/*
 * Cuts a target's PoisonDamageAddScale by the scaled value when applied and restores it when
 * removed; a scaled value of 0.2 lowers the scale by 0.2.
 */
namespace Dradavio
{
    public class PoisonDown : BattleEffect
    {
        public PoisonDown(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.PoisonDamageAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.PoisonDamageAddScale += Property_Value_Divide10000;
        }
    }
}
