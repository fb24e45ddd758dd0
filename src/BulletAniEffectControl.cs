/*
 * A pooled animated effect. Awake caches the Animator and SpriteRenderer and subscribes to the
 * freeze and clear-effect events, which OnDestroy removes. OnGet shows the effect at normal speed
 * with the configured effect color, and End returns it to the pool. The nested Pool creates new
 * instances through AssetManager.LoadPoolItem.
 */
using UnityEngine;



namespace Dradavio
{
    public class BulletAniEffectControl : MonoBehaviour, IPoolItem
    {
        Animator Animator;
        private SpriteRenderer SpriteRenderer;
        private bool active;

        public void Awake()
        {
            Animator = transform.GetComponent<Animator>();
            SpriteRenderer = GetComponent<SpriteRenderer>();
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
        }

        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
        }

        void OnGameFreeze(bool obj)
        {
            // Pooled instances ignore freezes; OnGet resets the speed to 1 anyway.
            if (!active) return;
            Animator.speed = obj ? 0 : 1;
        }

        void OnClearBattleEffect()
        {
            End();
        }

        public void End()
        {
            // The active flag keeps a second End, for example from the clear event and an
            // animation exit in the same frame, from pushing the instance onto the pool twice.
            if (!active)
                return;
            ObjectPool<BulletAniEffectControl>.I.Release(this);
        }

        void OnEnable()
        {

        }

        void OnDisable()
        {

        }
        
        public void Init(AnimatorOverrideController controller)
        {
            Animator.runtimeAnimatorController = controller;
        }

        public void OnGet()
        {
            Animator.speed = 1;
            gameObject.SetActive(true);
            active = true;
            SetAlphaEffect();
        }

        public void OnRelease()
        {
            gameObject.SetActive(false);
            active = false;
        }

        void SetAlphaEffect()
        {
            if(!active) return;
            SpriteRenderer.color = GameData.GetData().EffectColor;
        }
        public class Pool : ObjectPool<BulletAniEffectControl>
        {
            protected override BulletAniEffectControl CreateNewOne()
            {
                return AssetManager.LoadPoolItem<BulletAniEffectControl>("bullet_ani", true, MapScene.NotDestoryTran);
            }
        }
    }
}
