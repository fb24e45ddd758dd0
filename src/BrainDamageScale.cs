/*
 * A character skill that adds Property_Value_Divide10000 to the target's
 * DirConnectBrainEfficiencyAddScale and subtracts it on unset.
 */
namespace Dradavio
{
    /// <summary>
    /// 以直连脑节点数量为基础增加效果
    /// </summary>
    public class BrainDamageScale : CharacterSkill
    {
        public BrainDamageScale(Actor actor) : base(actor)
        {
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // No cast here, so fractional values are kept. Each set must be paired with an unset
            // to bring the scale back.
            target.DirConnectBrainEfficiencyAddScale += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.DirConnectBrainEfficiencyAddScale -= Property_Value_Divide10000;
        }
    }
}
