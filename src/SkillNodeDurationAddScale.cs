/*
 * Raises a target's NodeDurationAddScale by the scaled value while the attribute is applied and
 * lowers it by the same amount on removal, so stacked instances add linearly and removal restores
 * the value.
 */
using UnityEngine;

namespace Dradavio
{
    public class SkillNodeDurationAddScale : CharacterSkill
    {
        public SkillNodeDurationAddScale(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.NodeDurationAddScale += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.NodeDurationAddScale -= Property_Value_Divide10000;
        }
    }
}
