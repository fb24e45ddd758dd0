/*
 * A skill component that registers with GameDriver for per-frame updates and keeps only skills
 * implementing IAutoFire; any other skill passed to AddSkill is ignored.
 */
namespace Dradavio
{
    public class ProjecttileSkillAutoFireCompoent : SkillComponent, IUpdate
    {
        public override void Init()
        {
            GameDriver.I.RegUpdate(this);
        }

        public override void AddSkill(Skill s)
        {
            if (s is IAutoFire)
            {
                base.AddSkill(s);
            }
        }

        public override void RemoveSkill(Skill s)
        {
            base.RemoveSkill(s);
        }

        public void OnUpdate(float deltaTime)
        {
            
        }
    }
}
