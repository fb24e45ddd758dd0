/*
 * Sets NoChildCount on the owner and each summon and clears it on detach or summon removal; the
 * configured value is not used.
 */
namespace Dradavio
{
    /// <summary>
    /// 无生育能力
    /// </summary>
    public class NoFertility : CharacterSkill
    {

        public NoFertility(Actor actor) : base(actor)
        {
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.NoChildCount = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.NoChildCount = false;
        }
    }
}
