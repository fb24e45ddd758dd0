/*
 * Gain buff that raises the owner's AttackSpeedAddScale by EffectValue per layer. It saves each
 * batch's amount under "addatkspeed", so when that batch expires exactly that amount is
 * subtracted.
 */
namespace Dradavio
{
    public class AtkSpeedUp : GainBuff
    {

        public AtkSpeedUp(Actor actor) : base(actor)
        {
            
        }

        public override void InitSkillNode(SkillNode releaseNode)
        {
            base.InitSkillNode(releaseNode);
            // A node value of 20 gives 0.2 per layer, so a 3-layer batch adds 0.6.
            EffectValue = GetValueFormNode(SkillCsvAnyKey.AtkSpeedUpScale) / 100f;
        }

        protected override void AddLayer(SkillTaskDataWrap dataWrap)
        {
            base.AddLayer(dataWrap);
            float v = EffectValue * dataWrap.layer;
            Owner.AttackSpeedAddScale += v;
            dataWrap.Value.Add("addatkspeed",v);
        }

        protected override void ReduceLayer(SkillTaskDataWrap dataWrap)
        {
            Owner.AttackSpeedAddScale -= dataWrap.Value["addatkspeed"];
            base.ReduceLayer(dataWrap);
        }
    }
}
