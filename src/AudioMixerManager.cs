/*
 * Builds an audio test list. Awake creates the object pool and CSV managers, registers the CSV
 * manager as the shared instance and wires the two stop buttons. Start walks every audio row from
 * that instance and clones the button prefab under the BGM or SE container, depending on the row's
 * type. Clicking a clone finds a mixer group named after the row's resource, loads the clip
 * synchronously and plays it on the matching source. Start depends on Awake having registered
 * CsvManager.Instance first.
 */
using System.Collections.Generic;
using UnityEngine;
using Swift;
using UnityEngine.Audio;
using UnityEngine.UI;


namespace Dradavio
{
    public class AudioMixerManager : MonoBehaviour
    {
        ObjPoolManager OPM;
        CsvManager CM;
        public Button ButtonPrefab;
        public Button StopBGMBtn;
        public Button StopSEBtn;
        public Transform BGMTrans;
        public Transform SETrans;
        public AudioSource BGMAudioSource;
        public AudioSource SEAudioSource;
        public AudioMixer AudioMixer;

        void Awake()
        {
            OPM = new ObjPoolManager();
            OPM.Init();
            CM = new CsvManager();
            // The instance is assigned before Init, so Start below, which reads
            // CsvManager.Instance rather than CM, finds this manager.
            CsvManager.Instance = CM;
            CM.Init();
            StopBGMBtn.onClick.AddListener(() => { BGMAudioSource.Stop(); });
            StopSEBtn.onClick.AddListener(() => { SEAudioSource.Stop(); });
        }

        void Start()
        {
            foreach (KeyValuePair<int, Dradavio.CsvAudio> csvaudio in CsvManager.Instance.GetCsvAudios())
            {
                CsvAudio csvAudio = csvaudio.Value;
                switch (csvAudio.type)
                {
                    case AudioType.BattleBgm:
                    case AudioType.StartBgm:
                        // Both background music types share the BGM list, and each clone is
                        // activated explicitly after copying.
                        GameObject go = GameObject.Instantiate(ButtonPrefab.gameObject, BGMTrans);
                        go.SetActive(true);
                        // The name is held in a local inside the case, so the click lambda
                        // captures this row's resource name.
                        var name = csvAudio.res;
                        go.name = name;
                        go.GetComponent<Button>().onClick.AddListener(() => { PlayBGM(name); });
                        go.GetComponentInChildren<Text>().text = name;
                        break;
                    case AudioType.SoundEffect:
                        GameObject go1 = GameObject.Instantiate(ButtonPrefab.gameObject, SETrans);
                        go1.SetActive(true);
                        var name1 = csvAudio.res;
                        go1.name = name1;
                        go1.GetComponent<Button>().onClick.AddListener(() => { PlaySE(name1); });
                        go1.GetComponentInChildren<Text>().text = name1;
                        break;
                    // Rows of type None, and any other type, get no button.
                    case AudioType.None:
                    default:
                        break;
                }
            }
        }

        void PlayBGM(string bgm)
        {
            // The search path is Master/Bgm/ plus the resource name; if several groups match, the
            // first returned group is used.
            AudioMixerGroup[] amgs = AudioMixer.FindMatchingGroups("Master/Bgm/" + bgm);
            // With no matching group the method logs and returns before loading, so the source
            // keeps its current clip.
            if (amgs.Length == 0)
            {
                Debug.LogError("cannot find matching group of " + bgm);
                return;
            }
            // The clip is assigned and routed before Play, so Play restarts the source on the new
            // clip.
            AudioClip clip = AssetManager.LoadMusicSync(bgm, gameObject);
            BGMAudioSource.clip = clip;
            BGMAudioSource.outputAudioMixerGroup = amgs[0];
            BGMAudioSource.Play();
        }

        void PlaySE(string se)
        {
            // Works the same as PlayBGM, but under Master/SE/ and on the SE source.
            AudioMixerGroup[] amgs = AudioMixer.FindMatchingGroups("Master/SE/" + se);
            if (amgs.Length == 0)
            {
                Debug.LogError("cannot find matching group of " + se);
                return;
            }
            AudioClip clip = AssetManager.LoadSoundEffectSync(se, gameObject);
            SEAudioSource.clip = clip;
            SEAudioSource.outputAudioMixerGroup = amgs[0];
            SEAudioSource.Play();
        }
    }
}
