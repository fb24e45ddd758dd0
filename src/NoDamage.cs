/*
 * Sets the NoDamage flag on the owner and each summon, clearing it on detach or summon removal; no
 * configured value is read.
 */
namespace Dradavio
{
    /// <summary>
    /// 所有节点无伤害
    /// </summary>
    public class NoDamage : CharacterSkill
    {
        public NoDamage(Actor actor) : base(actor)
        {
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.NoDamage = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.NoDamage = false;
        }
    }


}
