/*
 * Adds the configured fraction to OrganEfficiencyAddScale on the owner and each summon and
 * subtracts it on detach or summon removal.
 */
namespace Dradavio
{
    /// <summary>
    /// 天赋:降低活体效率
    /// </summary>
    public class EfficiencyScale : CharacterSkill
    {
   
        public EfficiencyScale(Actor actor) : base(actor)
        {
        
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value -1000 lowers it by 0.1.
            target.OrganEfficiencyAddScale += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.OrganEfficiencyAddScale -= Property_Value_Divide10000;
        }

    }
}
