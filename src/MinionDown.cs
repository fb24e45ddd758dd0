/*
 * Lowers a target's SummonCountAddScale by the scaled value on apply and restores it on removal;
 * the two steps must pair up or the penalty lingers.
 */
namespace Dradavio
{
    public class MinionDown : BattleEffect
    {
        public MinionDown(Actor actor) : base(actor)
        {
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.SummonCountAddScale -= Property_Value_Divide10000; 
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.SummonCountAddScale += Property_Value_Divide10000;
        }
    }
}
