/*
 * Plays background music and sound effects through Unity AudioSource components. Volume is set on
 * each source from GameData rather than through the mixer. The AutoAudioPlayer subclasses
 * subscribe to an EventHub volume event in Awake and unsubscribe in OnDestroy, so a settings
 * change is applied to the live source. BGMPlayer tracks the current CsvAudio row and picks a
 * random row of the wanted type from CsvManager, then loads and plays its clip. For battle music
 * it chains tracks with a coroutine that waits out each clip's length. Stopping clears both the
 * clip and the current row, which lets the next play call pass its early-return guard.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System;
using Swift;
using UnityEngine.Audio;
using Random = System.Random;

namespace Dradavio
{
    public abstract class AutoAudioPlayer : MonoBehaviour
    {
        [SerializeField]
        protected AudioSource AudioSource;

        /// <summary>
        /// Each subclass reads its own volume setting from GameData. The method is called right
        /// after Play and is also bound to a settings-change event.
        /// </summary>
        protected abstract void SetVolume();
        public void Play()
        {
            AudioSource.Play();
            // Volume is applied after every Play, so a newly started sound always uses the latest
            // stored setting, even if no update event has fired.
            SetVolume();
        }

        public void Stop()
        {
            AudioSource.Stop();
        }
    }
    public class AutoMusicPlayer : AutoAudioPlayer
    {
        private void Awake()
        {
            SingletonObj<EventHub>.I.OnMusicUpdated += SetVolume;
        }

        protected override void SetVolume()
        {
            // 用了自定义的AudioMixer，不用AudioMixer设置音量，用AudioSource设置
            AudioSource.volume = GameData.GetData().MusicVolume;
        }

        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnMusicUpdated -= SetVolume;
        }
    }

    public class AutoSoundEffectPlayer : AutoAudioPlayer
    {
        private void Awake()
        {
            SingletonObj<EventHub>.I.OnSEVolumeUpdated += SetVolume;
        }

        protected override void SetVolume()
        {
            AudioSource.volume = GameData.GetData().SEVolume;
        }

        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnSEVolumeUpdated -= SetVolume;
        }
    }
   
    public class BGMPlayer : MonoBehaviour
    {
        [SerializeField]
        private AudioSource   AudioSource;
        /// <summary>
        /// CSV row of the track now playing, or null when stopped. The play and stop guards use its
        /// type to tell start music from battle music.
        /// </summary>
        private CsvAudio CurBgm;

        private void Awake()
        {
            SingletonObj<EventHub>.I.OnMusicUpdated += SetMusicVolume;
        }

        /// <summary>
        /// 播放指定音乐
        /// </summary>
        private AudioClip PlayBgm(CsvAudio csv)
        {
            CurBgm = csv;
            // Cancels any pending ContinueToNextBgm, so an earlier battle track's timer cannot
            // switch away from the track started here.
            StopAllCoroutines();
            AudioClip clip = AssetManager.LoadMusicSync(CurBgm.res, gameObject);
            AudioSource.clip    = clip;
            // The mixer group is chosen by SoundManager to match the CSV entry; only the volume
            // bypasses the mixer.
            AudioSource.outputAudioMixerGroup = SoundManager.Instance.FindMatchingGroup(CurBgm);
            AudioSource.Play();
            SetMusicVolume();

            return clip;
        }
        
        /// <summary>
        /// 播放入口场景音乐
        /// </summary>
        public void PlayStartBgm()
        {
            // If start music is already current, repeated calls return here and leave it playing
            // instead of restarting with a new random pick.
            if (CurBgm != null && CurBgm.type == AudioType.StartBgm)
            {
                return;
            }
            // Picks one random CsvAudio entry that passes the predicate, drawing from SRandom.I;
            // args.Value is the chosen row.
            var args = CsvManager.Instance.GetCsvAudios().GetRamdomElemWithFilter((kv) =>
            {
                return kv.Value.type == AudioType.StartBgm;
            }, SRandom.I);
            PlayBgm(args.Value);
            // Start music loops on the source itself, so no coroutine is started for it.
            AudioSource.loop    = true;
        }
        
        /// <summary>
        /// 播放战斗场景音乐
        /// </summary>
        public void PlayBattleBgm()
        {
            if (CurBgm != null && CurBgm.type == AudioType.BattleBgm)
            {
                return;
            }
            var args = CsvManager.Instance.GetCsvAudios().GetRamdomElemWithFilter((kv) =>
                {
                    var audio = kv.Value;
                    // Skips the row whose res equals the name of the clip already on the source,
                    // so a new battle track differs from the one just heard.
                    return audio.type == AudioType.BattleBgm && AudioSource.clip?.name != audio.res;
                }, SRandom.I);

            AudioClip clip = PlayBgm(args.Value);
            AudioSource.loop = false;
            // Battle tracks do not loop. The coroutine waits for the clip's length in seconds and
            // then picks the next track.
            StartCoroutine(ContinueToNextBgm(clip.length));
        }

        /// <summary>
        /// 播放下一首战斗场景音乐
        /// </summary>
        private void PlayNextBattleBgm()
        {
            // 下一首字频率不一样
            var args = CsvManager.Instance.GetCsvAudios().GetRamdomElemWithFilter((kv) =>
                {
                    var audio = kv.Value;
                    return audio.type == AudioType.BattleBgm && AudioSource.clip?.name != audio.res;
                }, SRandom.I);
            // If the exclusion leaves no candidate (for example, a single battle row that is
            // already playing), args.Value is null. The pick is then repeated without the
            // exclusion, so that track plays again.
            if (args.Value == null)
            {
                args = CsvManager.Instance.GetCsvAudios().GetRamdomElemWithFilter((kv) => kv.Value.type == AudioType.BattleBgm, SRandom.I);
            }

            AudioClip clip  = PlayBgm(args.Value);
            AudioSource.loop = false;
            // Each track schedules the next one, so the chain runs until StopBgm or another
            // PlayBgm stops all coroutines.
            StartCoroutine(ContinueToNextBgm(clip.length));
        }

        private IEnumerator ContinueToNextBgm(float l)
        {
            // WaitForSeconds counts scaled game time, so pausing via Time.timeScale also delays
            // the switch to the next track.
            yield return new WaitForSeconds(l);
            PlayNextBattleBgm();
        }
        
        /// <summary>
        /// 停止开始场景音乐
        /// </summary>
        public void StopStartBgm()
        {
            // Only stops when start music is current, so calling this while battle music plays has
            // no effect.
            if (CurBgm == null || CurBgm.type != AudioType.StartBgm)
            {
                return;
            }
            StopBgm();
        }
        /// <summary>
        /// 停止战斗场景音乐
        /// </summary>
        public void StopBattleBgm()
        {
            if (CurBgm == null || CurBgm.type != AudioType.BattleBgm)
            {
                return;
            }
            StopBgm();
        }
        public void StopBgm()
        {
            // No clip means nothing was started, and the method returns without touching CurBgm.
            if (AudioSource.clip == null)
            {
                return;
            }
            StopAllCoroutines();
            AudioSource.Stop();
            AudioSource.clip = null;
            CurBgm = null;
        }

        private void SetMusicVolume()
        {
            // 用了自定义的AudioMixer，不用AudioMixer设置音量，用AudioSource设置
            AudioSource.volume = GameData.GetData().MusicVolume;
        }

        public void SetBgmVolumeLow()
        {
            // Halves the stored setting, e.g. 0.8 becomes 0.4. RecoverBgmVolume, or any later
            // music-volume event, restores the full value.
            AudioSource.volume = GameData.GetData().MusicVolume / 2;
        }

        public void RecoverBgmVolume()
        {
            AudioSource.volume = GameData.GetData().MusicVolume;
        }
    }
}
