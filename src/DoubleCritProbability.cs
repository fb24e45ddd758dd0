/*
 * Adds a fixed 1 to ExCritProbabilityMultScale on the owner and each summon and removes it on
 * detach or summon removal, without reading the configured value.
 */
namespace Dradavio
{
    /// <summary>
    /// 天赋:暴击概率额外增加100%，但存在100%暴击概率时，无效
    /// </summary>
    public class DoubleCritProbability : CharacterSkill
    {
        public DoubleCritProbability(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.ExCritProbabilityMultScale += 1;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.ExCritProbabilityMultScale -= 1;
        }
    }
}
