/*
 * Lowers AreaDiffuseFrequencyAddScale by the configured fraction on the owner and each summon,
 * restoring it on detach or summon removal.
 */
namespace Dradavio
{
    /// <summary>
    /// 降低肠道器官的扩散频率
    /// </summary>
    public class IntestineDown : BattleEffect
    {
        public IntestineDown(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 1500 lowers it by 0.15.
            target.AreaDiffuseFrequencyAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.AreaDiffuseFrequencyAddScale += Property_Value_Divide10000;
        }
    }
}
