/*
 * Potion that, alongside the base update registration, listens to the hub's after-damage-result
 * event while attached and stops listening on detach.
 */
namespace Dradavio
{
    public class DecapitatorMask : Potion
    {
        public DecapitatorMask(int id) : base(id)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnAfterExcuteDamageResult += OnAfterExcuteDamageResult;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            // Mirrors the subscription in OnAttach; without it the handler would keep firing after
            // the potion is detached.
            SingletonObj<EventHub>.I.OnAfterExcuteDamageResult -= OnAfterExcuteDamageResult;
        }

        private void OnAfterExcuteDamageResult(DamageCalcResult obj)
        {
        }
    }
}
