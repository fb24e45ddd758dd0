/*
 * Shows a pooled floating hp number with an optional crit marker. The object returns itself to its
 * pool when the animator callback registered in Awake fires, or when battle effects are cleared.
 * Freeze events pause its animator only while it is active, and OnInitialCreate hides instances
 * created up front.
 */
using AnimationDradavio;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Dradavio
{
    public class HpFlyEffect : MonoBehaviour, IPoolItemWithInitialCapacity
    {
        [SerializeField] private Animator Animator;
        [SerializeField] private TextMeshPro TextMesh;
        [SerializeField] private GameObject CritObj;

        void Awake()
        {
            AnimatorStateBehaviour.Regist(Animator,
                AnimatorStateBehaviour.StateType.OnStateExit,
                (info, arg1) =>
                {
                    // actived keeps the callback from releasing an instance that is already back
                    // in the pool.
                    if (actived)
                    {
                        ObjectPool<HpFlyEffect>.I.Release(this);
                    }
                });
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
        }

        void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
        }
        
        private void OnGameFreeze(bool b)
        {
            if (actived)
            {
                Animator.speed = b ? 0 : 1;
            }
        }
        private void OnClearBattleEffect()
        {
            if (actived)
            {
                ObjectPool<HpFlyEffect>.I.Release(this);
            }
        }

        private bool actived = false;
        public void OnGet()
        {
            gameObject.SetActive(true);
            actived = true;
            // Resetting the speed undoes a freeze that was in force when the instance was
            // released.
            Animator.speed = 1;
        }

        public void OnRelease()
        {
            gameObject.SetActive(false);
            actived = false;
        }

        public void OnInitialCreate()
        {
            gameObject.SetActive(false);
        }

        public void SetValue(int hp, bool crit)
        {
            TextMesh.text = $"{hp}";
            // The crit object is switched on or off on every call, so a reused instance does not
            // keep the previous marker.
            CritObj.SetActive(crit);
        }

    }
}
