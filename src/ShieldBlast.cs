/*
 * Potion that costs the owner loseMaxHp (2) maximum HP when its effect is added. It subscribes to
 * the lose-shell event while attached and unsubscribes on detach.
 */
namespace Dradavio
{
    /// <summary>
    /// 反击屏障
    /// </summary>
    public class ShieldBlast : Potion
    {
        int loseMaxHp = 2;
        public ShieldBlast(int id) : base(id)
        {
        }

        public override void EffectOnAdd()
        {
            base.EffectOnAdd();
            SingletonObj<ActorManager>.I.ActorLoseMaxHP(Owner, loseMaxHp, false);
        }

        public override void OnAttach()
        {
            base.OnAttach();
            EventHub.I.OnPlayerLoseShell += OnPlayerLoseShell;
        }

        void OnPlayerLoseShell(int obj)
        {
        }

        public override void OnDetach()
        {
            base.OnDetach();
            EventHub.I.OnPlayerLoseShell -= OnPlayerLoseShell;
        }

        /// <summary>
        /// The cost must be affordable: MaxHP 2 still qualifies, MaxHP 1 does not.
        /// </summary>
        public override bool CanAdd => base.CanAdd && (Owner.MaxHP >= loseMaxHp);
    }
}
