/*
 * Sets HornAntidecay on the owner and each summon and clears it on detach or summon removal; the
 * configured value is unused.
 */
namespace Dradavio
{
    /// <summary>
    /// 手枪不衰退
    /// </summary>
    public class HornAntidecay : CharacterSkill
    {
        public HornAntidecay(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.HornAntidecay = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.HornAntidecay = false;
        }
    }
}
