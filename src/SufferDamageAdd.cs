/*
 * Abnormal buff raising the owner's SufferDamageAddScale by EffectValue per layer. Each batch's
 * amount is stored under "damageadd" and removed when that batch expires.
 */
namespace Dradavio
{
    public class SufferDamageAdd : AbnormalBuff
    {
        public SufferDamageAdd(Actor actor) : base(actor)
        {
            
        }
        public override void InitSkillNode(SkillNode releaseNode)
        {
            base.InitSkillNode(releaseNode);
            EffectValue = GetValueFormNode(SkillCsvAnyKey.SufferDamageAddScale) / 100f;
        }
        protected override void AddLayer(SkillTaskDataWrap dataWrap)
        {
            base.AddLayer(dataWrap);
            // A node value of 40 gives 0.4 per layer, so a 2-layer batch adds 0.8.
            float v = EffectValue * dataWrap.layer;
            Owner.SufferDamageAddScale += v;
            dataWrap.Value.Add("damageadd",v);
        }

        protected override void ReduceLayer(SkillTaskDataWrap dataWrap)
        {
            Owner.SufferDamageAddScale-= dataWrap.Value["damageadd"];
            base.ReduceLayer(dataWrap);
        }
    }
}
