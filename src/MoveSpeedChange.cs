/*
 * Adds the configured fraction to ExtraSpeedAddScale on the owner and each summon, subtracting it
 * on detach or summon removal.
 */
namespace Dradavio
{
    /// <summary>
    /// 特质：增减移速 
    /// </summary>
    public class MoveSpeedChange : CharacterSkill
    {
        public MoveSpeedChange(Actor actor) : base(actor)
        {

        }

        /// <summary>
        /// Only calls the base loader, so the cached fields are set as in every other skill.
        /// </summary>
        public override void SetCsvCharacterTalent(CsvCharacterSkill csv)
        {
            base.SetCsvCharacterTalent(csv);
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Computes the same fraction as Property_Value_Divide10000; value -2000 gives -0.2.
            target.ExtraSpeedAddScale += (Property_Value / 10000f);
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.ExtraSpeedAddScale -= (Property_Value / 10000f);
        }
    }
}
