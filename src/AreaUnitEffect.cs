/*
 * Controls a single pooled sprite inside an area effect through its Animator. AllowAutoDeath
 * writes the animator's todeath parameter. The death state's behaviour calls DeathEnter and
 * DeathEnd, and DeathEnd hands the unit to its owning AreaEffect, which either moves it back to
 * its slot or releases it. While active, the unit repaints its sprites with the global effect
 * colour on alpha updates.
 */
using AnimationDradavio;
using UnityEngine;

namespace Dradavio
{
    public class AreaUnitEffect : MonoBehaviour, IPoolItem
    {
        public Animator Animator;
        public bool loopIdle = false;
        
        public AreaEffect AreaEffect;
        public int PosIndex;
        private bool autoDeath;
        protected SpriteRenderer[] SRs;

        void Awake()
        {
            Animator = GetComponent<Animator>();
            SRs = GetComponentsInChildren<SpriteRenderer>();
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated += SetAlphaUpdated;
        }

        public void PlayDeath()
        {
            Animator.Play("death");
        }

        public void PlayerIdle()
        {
            Animator.Play("idle");
        }

        public bool AllowAutoDeath
        {
            get => autoDeath;
            set
            {
                // The Animator assigned in Awake must exist before this setter is used.
                Animator.SetBool("todeath", value);
                autoDeath = value;
            }
        }

        public void DeathEnd()
        {
            AreaEffect.UnitEnd(this);
        }

        public void DeathEnter()
        {
            // This requires an AnimatorOverrideController; the loop stops at the first override
            // clip whose name contains death.
            AnimatorOverrideController overrideController = Animator.runtimeAnimatorController as AnimatorOverrideController;
            // 创建重写后的动画剪辑列表
            var clipOverridesList = new AnimationClipOverrides(overrideController.overridesCount);
            overrideController.GetOverrides(clipOverridesList);
            bool have = false;
            foreach (var overridesClip in clipOverridesList.GetAllOverrideClips())
            {
                if (overridesClip.name.Contains("death"))
                {
                    have = true;
                    break;
                }
                else 
                {
                    have = false;
                }
            }
            // Without a matching clip, the unit is handed back as soon as it enters the state
            // instead of on the state's exit.
            if(!have)
                DeathEnd();
        }

        public void ChaneSpriteLayer(string layer)
        {
            foreach (var sr in SRs)
            {
                // The sorting order takes the numeric index of the named layer; NameToLayer
                // returns -1 for an unknown name.
                sr.sortingOrder = LayerMask.NameToLayer(layer);
            }
        }

        public void OnGet()
        {
            actived = true;
            gameObject.SetActive(true);
            // Evaluating with zero time applies the current state's pose before the next frame is
            // drawn.
            Animator.Update(0);
            SetAlphaUpdated();
        }

        private bool actived = false;
        public void OnRelease()
        {
            actived = false;
            // Reparenting moves the unit from the area effect's container to the shared root while
            // it is pooled.
            transform.parent = MapScene.NotDestoryTran;
            gameObject.SetActive(false);
            Animator.speed = 1;
            PosIndex = 0;
        }

        private void SetAlphaUpdated()
        {
            if (!actived)
            {
                return;
            }
            Color Color;
            Color = GameData.GetData().EffectColor;
            foreach (var sr in SRs)
            {
                sr.color = Color;
            }
        }

        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated -= SetAlphaUpdated;
        }
    }
}
