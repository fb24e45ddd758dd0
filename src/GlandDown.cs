/*
 * Lowers BeamDamageAddScale by the configured fraction on the owner and each summon, restoring it
 * on detach or summon removal.
 */
namespace Dradavio
{
    /// <summary>
    /// 射线类器官伤害降低
    /// </summary>
    public class GlandDown : BattleEffect
    {
        public GlandDown(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 2500 lowers it by 0.25.
            target.BeamDamageAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.BeamDamageAddScale += Property_Value_Divide10000;
        }
    }
}
