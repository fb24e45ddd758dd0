/*
 * Lowers BuffEffectAddScale by the configured fraction on the owner and each summon, restoring it
 * on detach or summon removal.
 */
namespace Dradavio 
{
    /// <summary>
    /// 连接buff效果
    /// </summary>
    public class BuffDown : BattleEffect
    {
        public BuffDown(Actor actor) : base(actor)
        {
           
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 3000 lowers the scale by 0.3.
            target.BuffEffectAddScale -= Property_Value_Divide10000;           
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.BuffEffectAddScale += Property_Value_Divide10000;
        }
    }


}
