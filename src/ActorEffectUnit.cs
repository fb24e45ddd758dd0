/*
 * A pooled visual effect piece driven by two animators. One plays born, idle, release and death
 * clips chosen by name; the other, when present, plays a random move clip after the unit moves to
 * a random point in a rect. In Normal mode the unit belongs to a buff and lives until its
 * controller finishes it. In Effect mode OnUpdate adds up time once idle has started and begins
 * the death sequence when csv.idleLenth is reached. Animator state behaviours call IdleEnd,
 * ReleaseAniEnter, AniReleaseExit and EffectAniDone to drive this cycle, and releasing the unit
 * reports to its ActorEffectCtrl.
 */
using System.Collections.Generic;

using UnityEngine;

using Swift;
using Random = UnityEngine.Random;

namespace Dradavio
{
    public class ActorEffectUnit : MonoBehaviour, IPoolItem, IUpdate
    {
        private Rect ActorSpiteRect;
        private CsvActorEffect csv;
        public Animator Animator_Effect;
        public Animator Animator_Move;
        public ActorEffectCtrl SkillEffectCtrl;
        public AnimationClip[] effectClips;
        public AnimationClip[] moveClips;

        public const string IdleAniName = "idle";
        public const string BornAniName = "born";
        public const string DeathAniname = "death";
        /// <summary>
        /// Also used as the animator trigger name in PlayerReleaseAni.
        /// </summary>
        public const string ReleaseAniname = "release";
        ActorEffectUnitMode Mode;
        bool StartEffect;
        float Count;
        float Lenth;
        /// <summary>
        /// A 1-based variant suffix, chosen once and kept across calls and pool reuse. A unit
        /// therefore asks for the same numbered variant for every animation kind.
        /// </summary>
        private int cur_random_index = -1;
        public string tid;
        bool Finish;
        /// <summary>
        /// Last idle clip played. When idle_new_animation is not positive it is replayed, and OnGet
        /// clears it.
        /// </summary>
        private string CuridleAniname;
        private bool IgnoreTimeFreeze;
        /// <summary>
        /// True while the release state plays, which stops IdleEnd from restarting idle.
        /// </summary>
        private bool OnReleaseAni;
        /// <summary>
        /// Update registration and event handlers are set once per object, not once per pool get,
        /// and are removed in OnDestroy.
        /// </summary>
        public void Awake()
        {
            this.RegUpdate();
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
        }

        /// <summary>
        /// Clearing battle effects releases an active unit at once, with no death animation.
        /// </summary>
        private void OnClearBattleEffect()
        {
            End();
        }

        public void OnDestroy()
        {
            this.RegUpdate(false);
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
        }


        void Update()
        {
            if (Mode == ActorEffectUnitMode.Normal)
            {
                if (SkillEffectCtrl.ActorBuff != null && !SkillEffectCtrl.ActorBuff.Attach)
                {
                    Debug.Log($"----------------------{SkillEffectCtrl.ActorBuff.GetHashCode()}-----------{SkillEffectCtrl.active}");
                }
            }

            // During a time freeze, a unit that ignores freeze advances its own lifetime here.
            if (GameDriver.I.TimeFreeze && IgnoreTimeFreeze)
            {
                OnUpdate(Time.deltaTime);
            }
        }

        /// <summary>
        /// Inactive units are left alone. A freeze sets both animators to speed 0 unless the unit
        /// ignores freeze, and an unfreeze sets them to 1.
        /// </summary>
        private void OnGameFreeze(bool obj)
        {
            if (!active) return;
            if (obj && IgnoreTimeFreeze) return;
            var speed = obj ? 0 : 1;
            Animator_Effect.speed = speed;
            if (Animator_Move != null)
            {
                Animator_Move.speed = speed;
            }
        }

        /// <summary>
        /// Normal mode plays the born clip if one exists, otherwise idle. It sets no lifetime, so
        /// OnUpdate never ends this unit.
        /// </summary>
        public void Init(Rect _range, CsvActorEffect _csv, string _tid, ActorEffectCtrl ctrl)
        {
            Mode = ActorEffectUnitMode.Normal;
            ActorSpiteRect = _range;
            csv = _csv;
            tid = _tid;
            if (!PlayRandomEffectAni(BornAniName))
            {
                PlayRandomEffectAni(IdleAniName);
            }
            SkillEffectCtrl = ctrl;
        }

        /// <summary>
        /// If the game is frozen at get time, OnGet has already set speed 0, because
        /// IgnoreTimeFreeze is still false then. Calling OnGameFreeze(false) below restores speed
        /// for units that ignore freeze.
        /// </summary>
        public void Init(CsvActorEffect _csv, ActorEffectCtrl ctrl, bool ignoreTimeFreeze)
        {
            IgnoreTimeFreeze = ignoreTimeFreeze;
            Mode = ActorEffectUnitMode.Effect;
            csv = _csv;
            if (!PlayRandomEffectAni(BornAniName))
            {
                PlayRandomEffectAni(IdleAniName);
            }
            SkillEffectCtrl = ctrl;

            Lenth = _csv.idleLenth;
            if (IgnoreTimeFreeze)
            {
                OnGameFreeze(false);
            }

            // While the scene is being cleared, the unit's lifetime is registered with the map
            // scene manager.
            if (MapSceneManager.Instance.OnClearScene)
            {
                if (!ignoreTimeFreeze)
                {
                    Debug.Log($"error add effect at time freeze state ");
                }
                MapSceneManager.Instance.AddEffectWaitTime(Lenth);
            }
        }

        public void IdleEnd()
        {
            if (OnReleaseAni) return;
            ChangePosAndIdleAni();
        }

        /// <summary>
        /// A unit that has started finishing keeps its death clip. A positive idle_new_animation
        /// picks a fresh random idle each cycle; otherwise the stored idle is replayed. A new move
        /// clip and position follow.
        /// </summary>
        public void ChangePosAndIdleAni()
        {
            if (Finish) return;
            if (csv.idle_new_animation > 0)
            {
                PlayRandomEffectAni(IdleAniName, true);
            }
            else if (CuridleAniname == null)
            {
                PlayRandomEffectAni(IdleAniName);
            }
            else
            {
                Animator_Effect.Play(CuridleAniname);
            }

            PlayRandomMoveAni();
        }

        /// <summary>
        /// Picks a random local point in the rect and resets the move animator's child to zero so
        /// the move clip starts from the new spot.
        /// </summary>
        public void SetRandomPos()
        {
            var randomX = 0f;
            var randomY = 0f;
            randomX = Random.Range(ActorSpiteRect.xMin, ActorSpiteRect.xMax);
            randomY = Random.Range(ActorSpiteRect.yMin, ActorSpiteRect.yMax);

            transform.localPosition = new Vector3(randomX, randomY, 0);

            Animator_Move.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Looks for clips whose names contain name; with none it plays nothing and returns false.
        /// With one, that clip plays. With several, name_index is tried: for idle_1 to idle_3 and a
        /// stored index of 2, idle_2 plays. If death has only death_1 and death_2 and the index is
        /// 3, a random death clip plays instead. Playing idle sets StartEffect, which starts the
        /// Effect-mode countdown.
        /// </summary>
        public bool PlayRandomEffectAni(string name, bool forceRandom = false)
        {
            if (name == IdleAniName)
            {
                StartEffect = true;
            }

            var clips = GetAnimationClip(name);
            if (clips.Count == 0)
            {
                return false;
            }
            string playeraniname = name;
            if (clips.Count == 1)
            {
                playeraniname = clips[0].name;
            }
            else
            {
                if (cur_random_index < 0)
                {
                    // Random.Range with ints excludes the upper bound, so the result is 0 to Count
                    // - 1, and adding 1 gives 1 to Count.
                    cur_random_index = UnityEngine.Random.Range(0, clips.Count) + 1;
                }
                playeraniname = name + "_" + cur_random_index;

                bool isMatchAniname = false;
                clips.ForEach(a =>
                {
                    if (a.name == playeraniname)
                    {
                        isMatchAniname = true;
                    }
                });
                // The non-short-circuit OR picks a random clip when there is no match or when
                // forceRandom is set.
                if (!isMatchAniname | forceRandom)
                {
                    playeraniname = clips.GetRandomOne().name;
                }

            }

            if (name == IdleAniName)
            {
                CuridleAniname = playeraniname;
            }

            Animator_Effect.Play(playeraniname);
            return true;
        }

        public void ReleaseAniEnter()
        {
            OnReleaseAni = true;
        }

        public void PlayerReleaseAni()
        {
            Animator_Effect.SetTrigger(ReleaseAniname);
        }

        public void AniReleaseExit()
        {
            OnReleaseAni = false;
        }

        /// <summary>
        /// Play from time 0 followed by Update(0) applies the first frame right away, so the unit
        /// does not show a stale pose at the new position.
        /// </summary>
        public bool PlayRandomMoveAni()
        {
            if (Animator_Move != null && moveClips != null && moveClips.Length > 0)
            {
                var clip = moveClips.GetRandomOne();
                SetRandomPos();
                Animator_Move.Play(clip.name, 0, 0);
                Animator_Move.Update(0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matching is by substring, so "idle" picks up "idle", "idle_1", "idle_2" and any other
        /// name containing it.
        /// </summary>
        List<AnimationClip> GetAnimationClip(string name)
        {
            List<AnimationClip> clips = new List<AnimationClip>();
            foreach (var item in effectClips)
            {
                if (item.name.Contains(name))
                {
                    clips.Add(item);
                }
            }
            return clips;
        }

        /// <summary>
        /// Ignored on inactive units. An immediate finish releases the unit now; otherwise it goes
        /// through the death sequence.
        /// </summary>
        public void EffectFinish(bool immediately)
        {
            if (!active) return;

            if (!immediately)
            {
                StartEnd();
            }
            else
            {
                End();
            }
        }

        void StartEnd()
        {
            // Finish stops later idle cycles from replacing the death clip. Without a death clip
            // the unit ends at once.
            Finish = true;
            if (!PlayRandomEffectAni(DeathAniname))
            {
                EffectAniDone();
            }
        }

        public void EffectAniDone()
        {
            End();
        }

        /// <summary>
        /// The active guard prevents a second release, for example when Finsh and the clear-effects
        /// event both reach the same unit.
        /// </summary>
        public void End()
        {
            if (!active) return;
            GroupObjectPool<ActorEffectUnit>.I.Release(this);
        }

        private bool active;

        public void OnGet()
        {
            CuridleAniname = null;
            gameObject.SetActive(true);
            // Update(0) applies the animator state as soon as the object is re-enabled.
            Animator_Effect.Update(0);
            active = true;
            // Pooled units are inactive and ignore freeze events, so the current freeze state is
            // applied here, after active is set.
            if (GameDriver.I.TimeFreeze)
            {
                OnGameFreeze(true);
            }
        }

        public void OnRelease()
        {
            // Reparenting moves the unit out from under its controller before that controller can
            // be released. Notifying the controller afterwards may end it. csv, Mode, tid and
            // SkillEffectCtrl keep their old values until the next Init.
            transform.parent = MapScene.NotDestoryTran;
            gameObject.SetActive(false);
            SkillEffectCtrl.EffectUnitEnd(this);
            Finish = false;
            StartEffect = false;
            OnReleaseAni = false;
            Count = 0;
            Lenth = 0;
            active = false;
            IgnoreTimeFreeze = false;
            Animator_Effect.speed = 1;

            if (Animator_Move != null)
            {
                Animator_Move.speed = 1;
            }
        }

        /// <summary>
        /// Counts only in Effect mode after idle has started. For example, with idleLenth 3 the
        /// death sequence starts once 3 seconds have built up.
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            if (!active) return;
            if (Mode != ActorEffectUnitMode.Effect || !StartEffect) return;

            Count += deltaTime;
            if (Count >= Lenth)
            {
                StartEnd();
            }
        }
    }
}
