/*
 * Adds the configured fraction to HornDecay on the owner and each summon, subtracting it on detach
 * or when the summon is removed.
 */
namespace Dradavio
{
    /// <summary>
    /// 手枪易过热
    /// </summary>
    public class HornDecay : CharacterSkill
    {
        public HornDecay(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 500 adds 0.05.
            target.HornDecay += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.HornDecay -= Property_Value_Divide10000;
        }
    }
}
