/*
 * Lowers CochleaDamageEffectAddScale by the configured fraction on the owner and each summon,
 * adding it back on detach or when a summon is removed.
 */
namespace Dradavio
{
    /// <summary>
    /// 耳蜗爆炸效果
    /// </summary>
    public class CochleaDown : BattleEffect
    {
        public CochleaDown(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 2000 lowers it by 0.2.
            target.CochleaDamageEffectAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.CochleaDamageEffectAddScale += Property_Value_Divide10000;
        }
    }
}
