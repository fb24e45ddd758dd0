/*
 * Sets the DotInfect flag on the owner and each summon and clears it on detach or summon removal;
 * the configured value is not read.
 */
namespace Dradavio
{
    /// <summary>
    /// dot中的目标死亡时去找周围的敌人，并附加死亡目标的dot效果
    /// </summary>
    public class DotInfect : CharacterSkill
    {
        public DotInfect(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.DotInfect = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.DotInfect = false;
        }
    }
}
