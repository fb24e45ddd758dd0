/*
 * Counts down cooldowns each frame. AddSkill keeps only ICooldown skills, in its own list, and
 * OnUpdate ticks those that are counting and not frozen.
 */
using System.Collections.Generic;

namespace Dradavio
{
    public class SkillComponentCooldown : SkillComponent, IUpdate
    {
        public override void Init()
        {
            GameDriver.I.RegUpdate(this);
        }

        public override void AddSkill(Skill s)
        {
            if (s is ICooldown cd)
            {
                Cooldowns.Add(cd);
            }
        }
        
        public void OnUpdate(float deltaTime)
        {
            foreach (var cd in Cooldowns)
            {
                if (!cd.Counting) continue;
                
                if (cd is Skill s)
                {
                    if (s.FreezeTime)
                    {
                        continue;
                    }
                }

                cd.CurCD -= deltaTime;

                // At or below zero the timer is clamped to 0, marked ready and stopped, so the end
                // event fires once. For example, 0.5 followed by two 0.3 steps ends on the second
                // step.
                if (cd.CurCD <= 0)
                {
                    cd.CurCD = 0;
                    cd.Ready = true;
                    cd.Counting = false;
               
                    SingletonObj<EventHub>.I.NotifyActorSkillCooldownEnd(cd);
                }
            }
        }
        
        List<ICooldown> Cooldowns = new List<ICooldown>();
    }
}
