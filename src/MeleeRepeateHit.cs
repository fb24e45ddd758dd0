/*
 * Sets the MeleeCirt flag on the owner and each summon and clears it on detach or summon removal,
 * without reading the configured value.
 */
namespace Dradavio
{
    /// <summary>
    /// 近战命中后，直线移动砍中多个敌人
    /// </summary>
    public class MeleeRepeateHit : CharacterSkill
    {
        public MeleeRepeateHit(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.MeleeCirt = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.MeleeCirt = false;
        }
    }
}
