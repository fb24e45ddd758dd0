/*
 * Gain buff that, while attached, may zero damage dealt to its owner. EffectValue is the node's
 * "dodge" value divided by 100, so 30 gives 0.3.
 */
namespace Dradavio
{
    public class ImmuneDamage : GainBuff
    {
        public ImmuneDamage(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            EventHub.I.OnBeforeExecuteDamageResult += OnBeforeExecuteDamageResult;
        }

        public override void InitSkillNode(SkillNode releaseNode)
        {
            base.InitSkillNode(releaseNode);
            EffectValue = GetValueFormNode("dodge") / 100f;
        }

        void OnBeforeExecuteDamageResult(DamageCalcResult obj)
        {
            // Damage results for other actors pass through unchanged.
            if(obj.Damaged != Owner)
                return;
            // Called with EffectValue and the battle random source; a true result sets this
            // result's damage to 0.
            if(Swift.FC.GetRandomResult0_1(EffectValue,Player.GetPlayer().BattleSRandom))
                obj.Damage = 0;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            EventHub.I.OnBeforeExecuteDamageResult -= OnBeforeExecuteDamageResult;
        }
    }
}
