/*
 * Pooled output of a damage calculation: the damaged actor, the final amount, the crit flag and
 * the input wrap it owns.
 */
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class DamageCalcResult : IPoolItemWithInitialCapacity
    {

        public Actor Damaged;
        public int Damage;
        public bool crit;

        public DamageCalcInputDataWrap Wrap;

        public void OnGet()
        {

        }

        public void OnRelease()
        {

            Damaged = null;
            Damage = 0;
            crit = false;
            // Releasing a result also releases its wrap and drops the link to it. The wrap must
            // therefore not be released separately or used after the result is released.
            if (Wrap != null)
            {
                ObjectPool<DamageCalcInputDataWrap>.I.Release(Wrap);
                Wrap = null;
            }
        }
        public void OnInitialCreate()
        {

        }

        public class Pool : ObjectPool<DamageCalcResult>
        {
            protected override bool initialStack => true;
            protected override int initialCapacity => 200;

            protected override DamageCalcResult CreateNewOne()
            {
                return new DamageCalcResult();
            }
        }
    }
}
