/*
 * Adds the configured fraction to TargetDebuffAddDamageScale on the owner and on each summon, and
 * subtracts it again on detach or when a summon is removed.
 */
namespace Dradavio
{
    /// <summary>
    /// 天赋：异常状态的敌人每个类型可以让伤害增加一定值
    /// </summary>
    public class DebuffTypeChangeDamageScale : CharacterSkill
    {
        public DebuffTypeChangeDamageScale(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 500 adds 0.05.
            target.TargetDebuffAddDamageScale += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.TargetDebuffAddDamageScale -= Property_Value_Divide10000;
        }
    }


}
