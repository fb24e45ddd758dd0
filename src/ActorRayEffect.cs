/*
 * Plays a pooled ray-skill animation at a target position and ends it after one length of its idle
 * clip. It forwards the animation's skill-calculation event to the EventHub as a hit. Awake caches
 * the Animator and sprite renderers, registers with GameDriver's update loop and subscribes to the
 * freeze, clear and alpha events, and OnDestroy undoes these. Init supplies the per-use skill,
 * position, sorting order and the lifetime that OnUpdate counts down. End returns the object to
 * its group pool, and OnRelease then notifies the release node; the active flag makes the handlers
 * ignore events while the object is pooled.
 */
using AnimationDradavio;
using UnityEngine;
using System.Linq;
using UnityEngine.AddressableAssets;

namespace Dradavio
{
    public class ActorRayEffect : MonoBehaviour,IPoolItem, IUpdate
    {
        private ActorRaySkill ActorRaySkill;
        private Animator Animator;
        private float DurationTime;
        private Transform FollowTrans;
        private SpriteRenderer[] SRS;
        private ActorAnimationStateEventBroadcast EventBroadcast;
        public class Pool : GroupObjectPool<ActorRayEffect>
        {
            protected override ActorRayEffect CreateNewOne(string groupName)
            {
                // groupName selects which ray-effect prefab is loaded for a new pool entry.
                return AssetManager.LoadRayEffect(groupName, true, MapScene.NotDestoryTran).GetComponent<ActorRayEffect>();
            }   
        }
        private void Awake()
        {
            Animator = transform.GetComponentInChildren<Animator>();
            GameDriver.I.RegUpdate(this);
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated += SetAlphaEffect;
            SRS = GetComponentsInChildren<SpriteRenderer>();
            EventBroadcast = GetComponentInChildren<ActorAnimationStateEventBroadcast>();
            // Cal runs when the animation raises NotifySkillCal, so the hit timing follows the
            // clip rather than the lifetime timer.
            EventBroadcast.AddAction(AnimationMotionEvent.NotifySkillCal, Cal);
        }

        void OnClearBattleEffect()
        {
            End();
        }

        void OnGameFreeze(bool b)
        {
            // A freeze sets playback speed to 0 and an unfreeze sets it to 1, which also holds
            // back the animation-driven hit event.
            Animator.speed = b ? 0 : 1;
        }

        void Cal()
        {
            // Events that arrive after release are dropped, so a pooled instance does not report
            // hits.
            if (!active)
            {
                return;
            }
            SingletonObj<EventHub>.I.NotifyOnRaySkillHitActor(ActorRaySkill, ActorRaySkill.Owner);
        }
        
        void OnDestroy()
        {
            GameDriver.I.RegUpdate(this, false);
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated -= SetAlphaEffect;
        }
        public void Init(ActorRaySkill raySkill, Transform followTrans, int layer = 0)
        {
            ActorRaySkill = raySkill;
            FollowTrans = followTrans;
            // The controller must contain a clip named idle, because its length becomes the
            // lifetime counted down in OnUpdate.
            var curClip =  Animator.runtimeAnimatorController.animationClips.FirstOrDefault(c=>c.name=="idle");
            DurationTime = curClip.length;
            transform.position = followTrans.position;
            // All child sprites share the given sorting order; the default is 0.
            foreach (var sr in SRS)
            {
                sr.sortingOrder = layer;
            }
        }

        public void OnGet()
        {
            active = true;
            gameObject.SetActive(true);
            Animator.speed = 1;
            // Reapplies the current global effect colour, because alpha updates made while pooled
            // were skipped by the active guard.
            SetAlphaEffect();
        }
        public void OnRelease()
        {
            active = false;
            gameObject.SetActive(false);
            Animator.speed = 0;
            // ActorRaySkill still holds this use's skill here, because only Init overwrites it.
            SingletonObj<EventHub>.I.NofityOnRayEffectRelease(ActorRaySkill.ReleaseNode, this);
        }
        public void End()
        {
            // The guard lets the timer, the clear event and a repeated call all run End without
            // releasing the instance twice.
            if (!active)
            {
                return;
            }
            GroupObjectPool<ActorRayEffect>.I.Release(this);
        }
    
        public void OnUpdate(float deltaTime)
        {
            if (!active)
            {
                return;
            }
            // For example, a 1.2 s idle clip ends the effect on the first update where the summed
            // deltas reach 1.2 s.
            DurationTime -= deltaTime;
            if (DurationTime <= 0)
            {
                End();
            }
        }

        private bool active = false;
        private void SetAlphaEffect()
        {
            if (!active)
            {
                return;
            }
            Color Color;
            Color = GameData.GetData().EffectColor;

            foreach (SpriteRenderer sr in SRS)
            {
                sr.color = Color;
            }
        }
    }
}
