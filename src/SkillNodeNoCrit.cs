/*
 * Sets a target's NoCrite flag when applied and clears it on removal; as a bool, it does not count
 * overlapping sources.
 */
using UnityEngine;

namespace Dradavio
{
    public class SkillNodeNoCrit : CharacterSkill
    {
        public SkillNodeNoCrit(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.NoCrite = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.NoCrite = false;
        }
    }
}
