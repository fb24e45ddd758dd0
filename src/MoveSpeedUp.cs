/*
 * Gain buff adding EffectValue per layer to the owner's ExtraSpeedAddScale. Each batch's amount is
 * stored under "addv", so its expiry removes exactly that amount.
 */
namespace Dradavio
{
    public class MoveSpeedUp : GainBuff
    {

        public MoveSpeedUp(Actor actor) : base(actor)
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
            // A node value of 25 and a 2-layer batch add 0.5.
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
