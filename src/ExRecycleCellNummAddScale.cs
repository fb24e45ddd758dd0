/*
 * Adds the configured fraction to the owner's ExRecycleCellNummAddScale while attached and
 * subtracts it on detach; only the owner changes, not summons.
 */
namespace Dradavio
{
    /// <summary>
    /// 天赋:回收协议时，额外获得的协议农场评分加成
    /// </summary>
    public class ExRecycleCellNummAddScale : CharacterSkill
    {
        public ExRecycleCellNummAddScale(Actor  actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            // Value 2000 adds 0.2.
            Owner.ExRecycleCellNummAddScale += Property_Value_Divide10000;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            Owner.ExRecycleCellNummAddScale -= Property_Value_Divide10000;
        }
    }
}
