/*
 * Sets a target's RetinaDown flag when the attribute is applied and clears it on removal; one
 * removal clears it no matter how many times it was set.
 */
namespace Dradavio
{
    public class RetinaDown : BattleEffect
    {
        public RetinaDown(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);

            target.RetinaDown = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.RetinaDown = false;
        }
    }
}
