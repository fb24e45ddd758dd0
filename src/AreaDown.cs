/*
 * Subtracts the configured fraction from ExNodeRangeAddScale on the owner and on each actor it
 * summons, adding it back on detach or when that summon is removed.
 */
namespace Dradavio
{
    /// <summary>
    /// 范围伤害的活体范围。
    /// </summary>
    public class AreaDown: BattleEffect
    {
        public AreaDown(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {                   
            base.SetAttribute(target);
            // Value 1500 lowers the scale by 0.15.
            target.ExNodeRangeAddScale -= Property_Value_Divide10000;           
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.ExNodeRangeAddScale += Property_Value_Divide10000;
        }
    }


}
