/*
 * Computes a heal. Excute first lets EventHub listeners add percentage entries to Multis and
 * Efficiencies. Calc then combines those entries with the base heal, and the result is broadcast.
 * The lists are not cleared between calls.
 */
using System.Collections.Generic;
using Swift;
using System.Linq;

namespace Dradavio
{
    public class HealCalcResult
    {
        public int Heal;
        public Actor Healed;
    }

    public class HealCalc
    {
        public int BasicHeal { get; protected set; }
        public Actor Healed { get; protected set; }


        protected List<int> Multis = new List<int>();
        protected List<int> Efficiencies = new List<int>();

        public HealCalc(int heal, Actor healed)
        {
            BasicHeal = heal;
            Healed = healed;
        }

        private void NotifyCalc()
        {
            SingletonObj<EventHub>.I.NotifyHealCalcMultis(this, Multis);
            SingletonObj<EventHub>.I.NotifyHealCalcEfficiencies(this, Efficiencies);
        }

        private HealCalcResult Calc()
        {
            HealCalcResult result = new HealCalcResult()
            {
                Heal = BasicHeal,
                Healed = Healed,
            };

            // Heal × (1 + sum of Multis / 100) × (sum of Efficiencies / 100). With no efficiency
            // entries, that sum is 0 and so is the heal. Example: heal 50, Multis 20 and 30, and
            // Efficiencies 100 give 50 × 1.5 × 1 = 75.
            result.Heal =
                (int)(result.Heal.SetMin(0) *
                (1 + (Multis.Sum() / 100f)).SetMin(0) *
                (Efficiencies.Sum() / 100f).SetMin(0));

            return result;
        }

        public void Excute()
        {
            NotifyCalc();

            var res = Calc();

            SingletonObj<EventHub>.I.NotifyExcuteHealResult(res);
        }

    }
}
