/*
 * Adds a fixed 1 to ExCritDamageMultScale on the owner and each summon, removing it on detach or
 * summon removal; the configured value is ignored.
 */
namespace Dradavio
{
    /// <summary>
    /// 天赋:暴击伤害额外增加100%
    /// </summary>
    public class DoubleCritDamage : CharacterSkill
    {
        public DoubleCritDamage(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.ExCritDamageMultScale += 1;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.ExCritDamageMultScale -= 1;
        }
    }
}
