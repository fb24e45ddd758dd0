/*
 * Potion that, on top of the base update registration, subscribes OnExcuteDamageResult to the
 * hub's damage-result event on attach and removes it on detach, so the handler runs only between
 * those two calls.
 */
namespace Dradavio
{
    public class Colorful : Potion
    {
        public Colorful(int id) : base(id)
        {

        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnExcuteDamageResult += OnExcuteDamageResult;
        }

        private void OnExcuteDamageResult(DamageCalcResult res)
        {
        }

        public override void OnDetach()
        {
            base.OnDetach();
            // Removing the same method group that OnAttach added is what keeps a detached potion
            // from still receiving damage results.
            SingletonObj<EventHub>.I.OnExcuteDamageResult -= OnExcuteDamageResult;
        }
    }
}
