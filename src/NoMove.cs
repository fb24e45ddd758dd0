/*
 * Adds the configured fraction to MoveAtkSpeedDown on the owner and each summon and subtracts it
 * on detach or summon removal.
 */
namespace Dradavio
{
    /// <summary>
    /// 不行动时，速度上升-攻速上升
    /// </summary>
    public class NoMove : CharacterSkill
    {
        public NoMove(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 1000 adds 0.1.
            target.MoveAtkSpeedDown += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.MoveAtkSpeedDown -= Property_Value_Divide10000;
        }
    }
}
