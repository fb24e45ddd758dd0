/*
 * Lowers MeleeRangeAddScale by the configured fraction on the owner and each summon and adds it
 * back on detach or summon removal.
 */
namespace Dradavio
{
    /// <summary>
    /// 肢体器官范围减少
    /// </summary>
    public class LimbDown : BattleEffect
    {
        public LimbDown(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 1000 lowers it by 0.1.
            target.MeleeRangeAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.MeleeRangeAddScale += Property_Value_Divide10000;
        }
    }
}
