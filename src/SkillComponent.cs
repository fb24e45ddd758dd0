/*
 * Base class for skill components: subclasses supply Init, and Skills holds the added skills;
 * List.Remove drops only the first match when a skill was added twice.
 */
using System.Collections.Generic;

namespace Dradavio
{
    public abstract class SkillComponent
    {
        public abstract void Init();

        public virtual void AddSkill(Skill s)
        {
            Skills.Add(s);
        }

        public virtual void RemoveSkill(Skill s)
        {
            Skills.Remove(s);
        }
        
        protected SkillComponent()
        {
            
        }
        
        protected List<Skill> Skills = new List<Skill>();
    }
}
