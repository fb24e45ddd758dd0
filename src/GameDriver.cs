/*
 * A Unity component that boots the game and drives per-frame callbacks. Awake stores the
 * singleton, applies frame-rate settings and creates GameCore and the other systems. Start
 * preloads addressable assets and shows the start animation UI. Objects join four callback lists
 * through the Reg methods and are called from Update, LateUpdate and FixedUpdate. TimeFreeze halts
 * all of these except persistent updates, and quitting saves game data, achievements and save
 * slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.ResourceManagement.AsyncOperations;
using Debug = UnityEngine.Debug;

namespace Dradavio
{
    public class GameDriver : MonoBehaviour
    {
        [SerializeField] private Transform GeneralCanvasTrans;
        [SerializeField] private Transform TipCanvasTrans;
        /// <summary>
        /// Every list is walked by index with Count reread on each step, so an entry added during a
        /// pass is called in that same pass.
        /// </summary>
        private List<IUpdate> IUpdates = new List<IUpdate>();
        private List<IPersistentUpdate> IPersistentUpdates = new List<IPersistentUpdate>();
        private List<ILateUpdate> ILateUpdates = new List<ILateUpdate>();
        private List<IFixedUpdate> IFixedUpdates = new List<IFixedUpdate>();
        public const int MaxFrameRate = 60;
        public const int MinFrameRate = 30;
        public static GameDriver I => instance;
        private static GameDriver instance;

        [HideInInspector]
        public int FrameCount = 0;

        private void Awake()
        {
            // Set first, so code run later in Awake can reach GameDriver.I.
            instance = this;

            bool isInitialized = SteamManager.Initialized;
            Debug.Log($"SteamManager.Initialized {isInitialized}");

            InitSetting();
            TimerUtils.Regist();
            UIManager.Instance.Init(GeneralCanvasTrans, TipCanvasTrans);
            // GameCore.I is assigned before Init is called, so code run during Init can reach the
            // instance through GameCore.I.
            GameCore.I = new GameCore();
            GameCore.I.Init();
            EventHub.I.NotifyClientStarted();
            SkillSystem.I.Init();
            AnimationStateEventHub.I.Init();
        }

        private void Start()
        {
            Preload();
            var startAni = UIManager.Instance.ShowUIContent<UIStartAni>("UIStartAni", UILayerType.General);
            startAni.ShowUI();
        }

        private void Preload()
        {
            // Resolves every location under the "Preload" key; when done, entries whose InternalId
            // starts with "Assets/Localize/" are skipped and the rest go to AssetManager.Preload.
            var handle = Addressables.LoadResourceLocationsAsync("Preload");
            handle.Completed += (h) =>
            {
                foreach (var info in h.Result)
                {
                    if (info.InternalId.StartsWith("Assets/Localize/", System.StringComparison.Ordinal))
                    {
                        continue;
                    }
                    AssetManager.Preload(info);
                }
            };
        }
        
        /// <summary>
        /// Reads a single argument of the form "-fps N". For "-fps 120" the split yields two parts,
        /// vSync is turned off and the target rate becomes 120. Any other shape or a non-number
        /// leaves vSyncCount at 1.
        /// </summary>
        void InitSetting()
        {
            bool fpsLimited = false;
            var args = ClientCfg.CommandLineArgs;
            var fpsCmd = args.FirstOrDefault(c => c.StartsWith("-fps ", System.StringComparison.Ordinal));
            if (fpsCmd != null)
            {
                var splits = fpsCmd.Split(' ');
                if (splits.Length == 2 && int.TryParse(splits[1], out var fpsLimit))
                {
                    fpsLimited = true;
                    QualitySettings.vSyncCount = 0;
                    Application.targetFrameRate = fpsLimit;
                }
            }
            if (!fpsLimited)
            {
                QualitySettings.vSyncCount = 1;
            }
            Debug.unityLogger.logEnabled = true;
        }

        /// <summary>
        /// Add performs no duplicate check, so an object registered twice is called twice per
        /// frame, and Remove drops only the first match. Only this method defaults add to true.
        /// </summary>
        public void RegUpdate(IUpdate obj, bool add = true)
        {
            if (add)
                IUpdates.Add(obj);
            else
                IUpdates.Remove(obj);
        }

        public void RegPersistentUpdate(IPersistentUpdate obj, bool add)
        {
            if (add)
                IPersistentUpdates.Add(obj);
            else
                IPersistentUpdates.Remove(obj);
        }

        public void RegLateUpdate(ILateUpdate obj, bool add)
        {
            if (add)
                ILateUpdates.Add(obj);
            else
                ILateUpdates.Remove(obj);
        }

        public void RegFixedUpdate(IFixedUpdate obj, bool add)
        {
            if (add)
                IFixedUpdates.Add(obj);
            else if (!add)
                IFixedUpdates.Remove(obj);
        }

        public bool TimeFreeze { get; private set; }

        public void SetTimeFreeze(bool freeze)
        {
            // The flag is set before the event is sent, so listeners already read the new
            // TimeFreeze value.
            TimeFreeze = freeze;
            EventHub.I.NotifyGameFreeze(freeze);
        }

        void Update()
        {
            // Steam callbacks and persistent updates run before the freeze check, so they keep
            // running while time is frozen.
            if (ClientCfg.PLATFORM == "STEAM")
            {
                Steamworks.SteamAPI.RunCallbacks();
            }
            for (int i = 0; i < IPersistentUpdates.Count; i++)
            {
                IPersistentUpdates[i].OnPersistentUpdate(UnityEngine.Time.deltaTime);
            }
            if (TimeFreeze)
                return;
            // Counts only frames in which time is not frozen.
            FrameCount++;
            for (int i = 0; i < IUpdates.Count; i++)
            {
                IUpdates[i].OnUpdate(UnityEngine.Time.deltaTime);
            }
        }

        private void LateUpdate()
        {
            if (TimeFreeze)
                return;
            for (int i = 0; i < ILateUpdates.Count; i++)
            {
                ILateUpdates[i].OnLateUpdate();
            }
            // Converts the fixed step from seconds to whole milliseconds by truncation: 0.02 gives
            // 20 and 1/60 gives 16. GameCore therefore advances by this fixed amount once per
            // rendered frame, whatever the real frame length.
            var deltaTime = (int)(Time.fixedDeltaTime * 1000);
            GameCore.I.OnTimeElapsed(deltaTime);
        }

        private void FixedUpdate()
        {
            if (TimeFreeze)
                return;
            for (int i = 0; i < IFixedUpdates.Count; i++)
            {
                IFixedUpdates[i].OnFixedUpdate();
            }
        }

        private void OnApplicationQuit()
        {
            SaveAllData();
        }

        private void OnApplicationFocus(bool focus)
        {
            EventHub.I.NotifyApplicationFocus(focus);
        }

        private bool saving = false;

        /// <summary>
        /// Saves in the order game data, achievements, save manager. A call made while saving is
        /// set only logs a message and then saves anyway.
        /// </summary>
        public void SaveAllData()
        {
            if (saving)
            {
                Debug.Log($"[{DateTime.Now}]Still in saving.");
            }
            saving = true;
            Debug.Log($"[{DateTime.Now}]Prepare to save all data");
            GameCore.I.Get<GameDataManager>().Save(GameData.GetData());
            GameCore.I.Get<Achievement.AchievementManager>().SaveData();
            GameCore.I.Get<GameSaveManager>().SaveData();
            Debug.Log($"[{DateTime.Now}]All data saved");
            saving = false;
        }
    }
}
