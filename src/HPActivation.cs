/*
 * Adds the configured fraction to HPActivation on the owner and each summon and subtracts it on
 * detach or when a summon is removed.
 */
namespace Dradavio
{
    /// <summary>
    /// 癌症:通用BOSS特殊效果，当本体血量低于x%时
    /// </summary>
    public class HPActivation : CharacterSkill
    {
        public HPActivation(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 3000 adds 0.3.
            target.HPActivation += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.HPActivation -= Property_Value_Divide10000;
        }
    }
}
