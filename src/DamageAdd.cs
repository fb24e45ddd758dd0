/*
 * Gain buff adding EffectValue per layer to the owner's DamageAddScale. Each batch's amount is
 * kept under "adddamage" and subtracted when that batch expires.
 */
namespace Dradavio
{
    public class DamageAdd : GainBuff
    {
        public DamageAdd(Actor actor) : base(actor)
        {
            
        }

        public override void InitSkillNode(SkillNode releaseNode)
        {
            base.InitSkillNode(releaseNode);
            // A node value of 15 gives 0.15 per layer, so 2 layers add 0.3.
            EffectValue = GetValueFormNode(SkillCsvAnyKey.PerLayerDamageAddScale) / 100f;
        }

        protected override void AddLayer(SkillTaskDataWrap dataWrap)
        {
            base.AddLayer(dataWrap);
            float v = dataWrap.layer * EffectValue;
            dataWrap.Value.Add("adddamage",v);
            Owner.DamageAddScale += v;
        }

        protected override void ReduceLayer(SkillTaskDataWrap dataWrap)
        {
            Owner.DamageAddScale -= dataWrap.Value["adddamage"];
            base.ReduceLayer(dataWrap);
        }
    }
}
