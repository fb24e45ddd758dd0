/*
 * Sets NoCritNoDamage on the owner and each summon and clears it on detach or summon removal; the
 * configured value is unused.
 */
namespace Dradavio
{
    /// <summary>
    /// 未暴击时无伤害
    /// </summary>
    public class NoCritNoDamage : CharacterSkill
    {
        public NoCritNoDamage(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.NoCritNoDamage = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.NoCritNoDamage = false;
        }
    }

}
