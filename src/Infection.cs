/*
 * Potion that, while attached, watches every damage result from the hub and, for critical hits
 * dealt by the player, calls IsDead on the target.
 */
namespace Dradavio
{
    public class Infection : Potion
    {
        public Infection(int id) : base(id)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnExcuteDamageResult += OnExcuteDamageResult;
        }

        private void OnExcuteDamageResult(DamageCalcResult cal)
        {
            // Both conditions must hold: non-critical hits and hits from any attacker other than
            // the owner are ignored.
            if(cal.crit && cal.Wrap.attacker == Owner)
            {
                cal.Wrap.target.IsDead();
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnExcuteDamageResult -= OnExcuteDamageResult;
        }
    }
}
