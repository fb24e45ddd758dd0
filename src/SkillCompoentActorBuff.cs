/*
 * A skill component with no setup; adding and removing skills use the base list.
 */
using UnityEngine;

namespace Dradavio
{
    public class SkillCompoentActorBuff : SkillComponent
    {
        public override void Init()
        {
            
        }

        public override void RemoveSkill(Skill s)
        {
            base.RemoveSkill(s);
        }
    }
}
