/*
 * Adds the configured fraction to NotDotDamageAddScale on the owner and each summon, subtracting
 * it on detach or summon removal.
 */
namespace Dradavio
{
    /// <summary>
    /// 天赋：降低生物的直接伤害
    /// </summary>
    public class DamageReduceExceptDot : CharacterSkill
    {
        public DamageReduceExceptDot(Actor actor) : base(actor)
        {
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // A negative value, such as -2000, lowers the scale by 0.2.
            target.NotDotDamageAddScale += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.NotDotDamageAddScale -= Property_Value_Divide10000;
        }
    }

   
}
