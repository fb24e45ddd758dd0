/*
 * Abnormal buff that adds EffectValue per layer, read from the node's MoveUpScale key, to the
 * owner's ExtraSpeedAddScale. Each batch keeps its amount under "addv" and subtracts it on expiry.
 */
using Swift;

namespace Dradavio
{
    public class MoveSpeedDown : AbnormalBuff
    {
        public MoveSpeedDown(Actor actor) : base(actor)
        {
            
        }
        public override void InitSkillNode(SkillNode releaseNode)
        {
            base.InitSkillNode(releaseNode);
            EffectValue = GetValueFormNode(SkillCsvAnyKey.MoveUpScale) / 100f;
        }
        protected override void AddLayer(SkillTaskDataWrap dataWrap)
        {
            base.AddLayer(dataWrap);
            int l = dataWrap.layer;
            // A node value of 10 gives 0.1 per layer, so 3 layers add 0.3.
            float v = EffectValue * l;
            dataWrap.Value.Add("addv",v);
            Owner.ExtraSpeedAddScale += v;
        }

        protected override void ReduceLayer(SkillTaskDataWrap dataWrap)
        {
            Owner.ExtraSpeedAddScale -= dataWrap.Value["addv"];
            base.ReduceLayer(dataWrap);
        }
    }
}
