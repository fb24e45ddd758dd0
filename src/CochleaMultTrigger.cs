/*
 * Turns on CochleaMultTrigger for the owner and each summon and turns it off on detach or summon
 * removal; the configured value is unused.
 */
namespace Dradavio
{
    /// <summary>
    /// 耳蜗引爆技能多个
    /// </summary>
    public class CochleaMultTrigger : CharacterSkill
    {
        public CochleaMultTrigger(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.CochleaMultTrigger = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.CochleaMultTrigger = false;
        }
    }
}
