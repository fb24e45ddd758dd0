/*
 * Pools health bars for elite or boss unit actors. Each newly born qualifying actor reuses a
 * hidden bar or, if none is free, a new bar is loaded under this transform. At battle end every
 * visible bar is hidden so it can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class EnemyActorBars : MonoBehaviour
    {
        private void Awake()
        {
            SingletonObj<EventHub>.I.OnAfterActorBorn += OnAfterActorBorn;
            SingletonObj<EventHub>.I.OnBattleEndLogic += OnBattleEnd;
        }

        private void OnBattleEnd()
        {
            foreach (var hp in HPS)
            {
                if (!hp.Hide)
                {
                    hp.End(true);
                }
            }
        }

        /// <summary>
        /// Bars are only hidden, never removed, so the list grows to the largest number of bars in
        /// use at one time.
        /// </summary>
        List<EnemyHPBar> HPS = new List<EnemyHPBar>();
        void OnAfterActorBorn(ActorObj obj)
        {
            if (obj.Actor == null) return;
            if (obj.Actor.Csv.type != ActorType.Unit )return;
            if (!obj.Actor.Csv.IsEliteOrBoss()) return;
            // The first hidden bar found is rebound to the new actor, and its Init makes it
            // visible again.
            foreach (var hp in HPS)
            {
                if (hp.Hide)
                {
                    hp.Init(obj);
                    return;
                }
            }

            var bar = AssetManager.LoadUIPrefabs<EnemyHPBar>(nameof(EnemyHPBar), true, transform);
            bar.Init(obj);
            HPS.Add(bar);
        }

        void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnAfterActorBorn -= OnAfterActorBorn;
            SingletonObj<EventHub>.I.OnBattleEndLogic -= OnBattleEnd;
        }
    }
}
