/*
 * Adds the scaled value to a target's StationaryDamage when applied and subtracts it on removal,
 * keeping the total equal to the sum of all attached sources.
 */
namespace Dradavio
{
    public class StationaryDamage : CharacterSkill
    {
        public StationaryDamage(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.StationaryDamage += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.StationaryDamage -= Property_Value_Divide10000;
        }
    }
}
