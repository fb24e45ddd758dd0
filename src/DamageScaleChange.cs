/*
 * Adds the configured fraction to DamageAddScale on the owner and each summon and removes it on
 * detach or when a summon is removed.
 */
namespace Dradavio
{
    /// <summary>
    /// 天赋：改变伤害值
    /// </summary>
    public class DamageScaleChange : CharacterSkill
    {
        public DamageScaleChange(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value -1500 subtracts 0.15.
            target.DamageAddScale += Property_Value_Divide10000;       
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.DamageAddScale -= Property_Value_Divide10000;
        }
    }

   
}
