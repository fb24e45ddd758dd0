/*
 * Pooled player for one sound effect at a time. After the pool hands it out through OnGet, a Play
 * method loads the clip synchronously, and the player returns itself to the pool if loading fails
 * or the limit check refuses. Otherwise PlayerSE starts the clip. Update counts elapsed time
 * against the clip length while not frozen, and PlayEndToStopEffect releases the player once that
 * time is reached. OnRelease resets all per-play state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class SoundEffectPlayer : MonoBehaviour, IPoolItem
    {
        [SerializeField]
        private AudioSource AudioSource;

        /// <summary>
        /// 正在播放
        /// </summary>
        private bool active = false;

        /// <summary>
        /// 是否允许冻结
        /// </summary>
        private bool m_freezeEnable = false;

        /// <summary>
        /// 是否被冻结
        /// </summary>
        private bool m_freezed = false;

        /// <summary>
        /// 计时
        /// </summary>
        private float m_elapsed;

        /// <summary>
        /// 是否播放完成
        /// </summary>
        private bool m_playEnd = false;

        void Awake()
        {
            // Subscribed for the object's whole life, not per play. OnDestroy removes both
            // handlers.
            SingletonObj<EventHub>.I.OnSEVolumeUpdated += SetSEVolume;
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
        }

        void Update()
        {
            if (!active)
                return;

            if (!m_freezed)
            {
                m_elapsed += Time.deltaTime;
                // End of play is found from this elapsed count, which reads AudioSource.clip.
                // PlayerSE sets that clip even though PlayOneShot takes the clip directly.
                if (m_elapsed >= AudioSource.clip.length)
                    m_playEnd = true;
            }
        }

        public void PlayEffect(string seName, bool freezeEnable)
        {
            m_freezeEnable = freezeEnable;

            var clip = AssetManager.LoadSoundEffectSync(seName, gameObject);
            if (clip == null)
            {
                ObjectPool<SoundEffectPlayer>.I.Release(this);
                return;
            }

            PlayerSE(clip);
        }

        public void PlaySEWithCountLimited(string seName, bool freezeEnable)
        {
            m_freezeEnable = freezeEnable;

            var clip = AssetManager.LoadSoundEffectSync(seName, gameObject);
            if (clip == null)
            {
                ObjectPool<SoundEffectPlayer>.I.Release(this);
                return;
            }
            // Records the play in SoundManager's three-slot limiter under the loaded clip's name.
            SoundManager.Instance.AddOnPlayLimitedSE(clip.name, clip.length);
            PlayerSE(clip);
        }

        public void PlayerSkillNodeSE(string nodesoundName, string buffName)
        {
            var clip = AssetManager.LoadSkillNodeSoundEffectSync(nodesoundName, buffName, gameObject);
            // Skill sounds are checked against the limiter by the loaded clip's name, and they
            // always follow game freeze.
            if (clip == null || !SoundManager.Instance.CanPlaySkillSE(clip.name))
            {
                ObjectPool<SoundEffectPlayer>.I.Release(this);
                return;
            }

            m_freezeEnable = true;
            SoundManager.Instance.AddOnPlayLimitedSE(clip.name, clip.length);
            PlayerSE(clip);
        }

        private void PlayerSE(AudioClip clip)
        {
            AudioSource.clip = clip;
            AudioSource.outputAudioMixerGroup = SoundManager.Instance.FindMatchingGroup(clip.name, AudioType.SoundEffect);
            AudioSource.PlayOneShot(clip);
            SetSEVolume();
            StartCoroutine(PlayEndToStopEffect());
        }

        private IEnumerator PlayEndToStopEffect()
        {
            yield return new WaitUntil(() => m_playEnd);
            // Skips the release if the player was already returned to the pool in the meantime.
            if (active)
                ObjectPool<SoundEffectPlayer>.I.Release(this);
        }

        public void StopPlay()
        {
            if (!active)
                return;
            // Once the end is reached the coroutine does the release, so returning here prevents a
            // second release.
            if (m_playEnd)
                return;
            // The wait coroutine is stopped first so it cannot release this player again after it
            // is reused.
            StopAllCoroutines();
            ObjectPool<SoundEffectPlayer>.I.Release(this);
        }

        public void OnGet()
        {
            active = true;
        }

        public void OnRelease()
        {
            active = false;
            AudioSource.Stop();
            AudioSource.clip = null;
            AudioSource.outputAudioMixerGroup = null;
            m_freezeEnable = false;
            m_elapsed = 0;
            m_freezed = false;
            m_playEnd = false;
        }

        void OnGameFreeze(bool freeze)
        {
            // Players that did not opt in keep playing and timing through a freeze.
            if (!m_freezeEnable)
                return;
            if (!active)
                return;
            m_freezed = freeze;
            if (freeze)
                AudioSource.Pause();
            else
                AudioSource.UnPause();
        }

        void SetSEVolume()
        {
            // Volume is read from GameData on each play and again whenever the SE volume event
            // fires.
            AudioSource.volume = GameData.GetData().SEVolume;
        }

        void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnSEVolumeUpdated -= SetSEVolume;
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
        }

        public class Pool : ObjectPool<SoundEffectPlayer>, IPoolItemWithMaxCapacity
        {
            /// <summary>
            /// The pool is capped at 25 players, and each new one is loaded from the "SEPlayer"
            /// asset under SoundManager's sound effect transform.
            /// </summary>
            public int CapacityLimit { get => 25; }

            protected override SoundEffectPlayer CreateNewOne()
            {
                return AssetManager.LoadPoolItem<SoundEffectPlayer>("SEPlayer", true, SoundManager.Instance.SoundEffectTrans);
            }
        }
    }
}
