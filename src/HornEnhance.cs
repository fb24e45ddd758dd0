/*
 * Adds the configured fraction to HornEnhance on the owner and each summon, and subtracts it on
 * detach or summon removal.
 */
namespace Dradavio
{
    /// <summary>
    /// 角类
    /// </summary>
    public class HornEnhance : CharacterSkill
    {
        public HornEnhance(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 2000 adds 0.2.
            target.HornEnhance += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.HornEnhance -= Property_Value_Divide10000;
        }
    }
}
