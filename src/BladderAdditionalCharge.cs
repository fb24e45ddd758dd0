/*
 * A character skill that adds Property_Value_Divide10000, cast to int, to the target's
 * ExChargeTimes and takes the same amount away on unset.
 */
namespace Dradavio
{
    public class BladderAdditionalCharge : CharacterSkill
    {
        public BladderAdditionalCharge(Actor actor) : base(actor)
        {
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // The cast truncates, e.g. 2.7 adds 2. Unset uses the same expression, so a set
            // followed by an unset cancels out.
            target.ExChargeTimes += (int) Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.ExChargeTimes -= (int) Property_Value_Divide10000;
        }
    }
}
