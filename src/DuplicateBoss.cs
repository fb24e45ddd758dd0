/*
 * Sets the owner's BossCopy flag while attached and clears it on detach; summons and the
 * configured value are not involved.
 */
namespace Dradavio
{
    /// <summary>
    /// BOSS增援
    /// </summary>
    public class DuplicateBoss : BattleEffect
    {
        public DuplicateBoss(Actor actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            Owner.BossCopy = true;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            Owner.BossCopy = false;
        }

    }
}
