/*
 * Holds pooled per-actor heal totals for group effects that settle instantly. Two hundred
 * instances are created when the pool is set up. OnRelease clears the coroutine reference and both
 * sums, so a reused instance starts from zero.
 */
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 瞬间结算的群效的回血信息
    /// </summary>
    public class ActorHpEffectData : IPoolItemWithInitialCapacity
    {
        public Coroutine HpDelayCoroutine;
        public int DelayNormalHpSum;
        public int DelayCirtHpSum;

        public class Pool : ObjectPool<ActorHpEffectData>
        {
            protected override bool initialStack => true;
            protected override int initialCapacity => 200;

            protected override ActorHpEffectData CreateNewOne()
            {
                return new ActorHpEffectData();
            }

        }

        public void OnGet()
        {
        }

        public void OnRelease()
        {
            HpDelayCoroutine = null;
            DelayNormalHpSum = 0;
            DelayCirtHpSum = 0;
        }

        public void OnInitialCreate()
        {
        }
    }
}
