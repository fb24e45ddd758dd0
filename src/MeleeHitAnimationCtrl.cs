/*
 * A pooled melee hit effect played by an Animator in its children. State-exit hooks report when
 * idle or death ends, a relay component triggers the damage calculation, and battle-clear or
 * skill-node-lost events end it early. Every end goes through End, which releases the effect to
 * its group pool once. Freeze events pause the animator by setting its speed to 0. The pool loader
 * falls back to a default asset when the named one is missing.
 */
using UnityEngine;

namespace Dradavio
{
    public class MeleeHitAnimationCtrl : MeleeSkillEffectCtrlBase, IPoolItem
    {
        Animator Animator;
        /// <summary>
        /// When true, the effect lasts until the death state ends; when false, it ends on leaving
        /// idle.
        /// </summary>
        public bool HasDeathAni;
        public float IdleLenth;

        protected override void Awake()
        {
            base.Awake();
            Animator = transform.GetComponentInChildren<Animator>();
            // Subscribed once per instance here, kept while the instance moves in and out of the
            // pool, and removed in OnDestroy.
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect+= OnSkillNodeLoseEffect;
            SingletonObj<EventHub>.I.OnClearBattleEffect+= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated+=SetEffectAlpha;
        }

        void OnGameFreeze(bool obj)
        {
            // Pooled instances that are released ignore events because of this guard.
            if(!active)
                return;
            Animator.speed = obj ? 0: 1;
        }
        
        public void NotifyCalMeleeSkillDamage()
        {
            NotifySkillCal();
        }

        public void IdleEnd()
        {
            if (!HasDeathAni)
            {
                End();
            }
        }

        public void DeathEnd()
        {
            // Speed 0 holds the last frame while the effect is released.
            Animator.speed = 0;
            End();
        }
        
        protected override void End()
        {
            // This guard lets several triggers, such as idle end, a clear or a lost skill node,
            // release the effect only once.
            if(!active)
                return;
            base.End();
            GroupObjectPool<MeleeHitAnimationCtrl>.I.Release(this);
        }

        public void OnGet()
        {
            gameObject.SetActive(true);
            active = true;
            // Resets the speed, which DeathEnd or a freeze may have left at 0.
            Animator.speed = 1;
            SetEffectAlpha();
        }

        void OnClearBattleEffect()
        {
            if(!active)
                return;
            End();
        }
        
        void OnSkillNodeLoseEffect(SkillNode obj)
        {
            if(!active)
                return;
            if (obj != SkillNode)
            {
                return;
            }
            End();
        }
        

        public void OnRelease()
        {
            gameObject.SetActive(false);
            active = false;
        }

        void SetEffectAlpha()
        {
            if(!active)
                return;
            // Each sprite renderer takes the global effect colour, which includes its alpha.
            var alphaColor = GameData.GetData().EffectColor;
        
            foreach (var VARIABLE in SRs)
            {
                VARIABLE.color = alphaColor;
            }
        }
        

        public class Pool : GroupObjectPool<MeleeHitAnimationCtrl>
        {
            protected override MeleeHitAnimationCtrl CreateNewOne(string groupName)
            {
                GameObject go = AssetManager.LoadMeleeEffect(groupName, true, MapScene.NotDestoryTran);
                if (go == null)
                {
                    // For a group named "a_b" the fallback is "a_default". Names with no
                    // underscore or more than one get no fallback.
                    var a = groupName.Split('_');
                    if (a.Length == 2)
                    {
                        var orlName = a[0] + "_" + "default";
                        go= AssetManager.LoadMeleeEffect(orlName,true,MapScene.NotDestoryTran);
                        if (go == null)
                        {
                            Debug.LogError("can not find skill MeleeHitAnimationCtrl part " + orlName + (", orlname = "+groupName));
                        }
                    }
                    else
                    {
                        Debug.LogError("can not find skill MeleeHitAnimationCtrl part " + groupName);
                    }
                }

                return go.GetComponent<MeleeHitAnimationCtrl>();
            }
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect-= OnSkillNodeLoseEffect;
            SingletonObj<EventHub>.I.OnClearBattleEffect-= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated-=SetEffectAlpha;
        }
    }
}
