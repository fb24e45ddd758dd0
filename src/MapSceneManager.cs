/*
 * Keeps one MapScene per room Tid. Each scene is loaded once and afterwards only switched active
 * or inactive, and this class also runs the sequence that follows a battle. Battle events from
 * EventHub mark the current scene as ended and clear its skills and actors. A manual stop then
 * finishes at once; otherwise a coroutine waits until the effect wait time has run down and no
 * actor in RemoveActorCache is still active. AllActorClearEnd then plays the transition, removes
 * and restores the player, closes the scene and raises the event that fits the result and map
 * mode. WaitForSecondsWithFreeze is a coroutine wait that counts only the ticks it is registered
 * for.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Random = UnityEngine.Random;

namespace Dradavio
{
    /// <summary>
    /// A yield instruction whose elapsed time comes from OnUpdate ticks sent by GameDriver. It
    /// finishes only when the count has reached the length and the game is not frozen.
    /// </summary>
    public class WaitForSecondsWithFreeze : IEnumerator, IUpdate
    {
        float Count;
        float Lenth;
        /// <summary>
        /// Reports the elapsed count, boxed as an object.
        /// </summary>
        public object Current { get { return Count; } }

        public WaitForSecondsWithFreeze(float lenth)
        {
            Lenth = lenth;
            Count = 0;
            // Registration happens at construction, so counting starts when the instance is
            // created, not when a coroutine first yields it.
            GameDriver.I.RegUpdate(this);
        }

        public bool MoveNext()
        {
            // If the length is reached during a freeze, this keeps returning true, so the wait
            // ends on the first check after the freeze lifts.
            if(Count >= Lenth && !GameDriver.I.TimeFreeze)
            {
                Reset();
                return false;
            }
            return true;
        }

        public void Reset()
        {
            // Only unregisters from GameDriver updates, which stops further ticks; Count keeps its
            // value.
            GameDriver.I.RegUpdate(this, false);
        }

        public void OnUpdate(float deltaTime)
        {
            Count += deltaTime;
        }
    }
	
    
    public class MapSceneManager : MonoBehaviour
    {
        /// <summary>
        /// Every scene loaded so far, keyed by room Tid. Closing a scene deactivates it but leaves
        /// it here, so entering the same room again reuses the instance.
        /// </summary>
        public Dictionary<string,MapScene> MapScenes=new Dictionary<string, MapScene>();
        public static MapSceneManager Instance;

        [SerializeField] Transform MapSceneTrans;
        public Transform LevelTransCanvas;
        /// <summary>
        /// Result of the last battle, which AllActorClearEnd reads to choose its branch;
        /// OnBattleStart resets it to false.
        /// </summary>
        bool Win;
        /// <summary>
        /// Copied from the current scene when clearing begins, so AllActorClearEnd can branch on it
        /// after the wait.
        /// </summary>
        MapMode MapMode;

        const float MaxWaitClearActorTime = 5f;
        float WaitCount;
        /// <summary>
        /// True from ClearActors until AllActorClearEnd finishes; while it is set,
        /// AddEffectWaitTime ignores requests.
        /// </summary>
        public bool OnClearScene;//清理该场景
        /// <summary>
        /// Longest effect length requested. CheckSceneClearEnd counts it down every frame before
        /// the clear can finish.
        /// </summary>
        float EffectWaitTime;
        /// <summary>
        /// Actors still being removed. The clear waits while any of them is active, and
        /// AllActorClearEnd empties the set.
        /// </summary>
        public HashSet<ActorObj> RemoveActorCache=new HashSet<ActorObj>();

        void Awake()
        {
            Init();
        }

        private void Init()
        {
            Instance = this;
            // Each of these handlers leads into ClearScene or DirectClearCurScene, except battle
            // start, which re-arms the current scene.
            EventHub.I.OnBattleEndWithResult += OnBattleEnd;
            EventHub.I.OnBattleStart += OnBattleStart;
            EventHub.I.OnBattleEndWithTrain += OnBattleEndWithTrain;
            SingletonObj<EventHub>.I.OnManuallyStopBattle += OnManuallyStopBattle;
        }

        private void OnManuallyStopBattle()
        {
            // A manual stop skips the animated clear and finishes in the same call.
            DirectClearCurScene();
        }

        void OnBattleEndWithTrain()
        {
            // The end of a training battle clears every actor except the player.
            ClearScene(false);
        }

        void OnBattleStart(MapRoomData obj)
        {
            // Needs a scene to have been entered first. It resets the ended flag so that
            // OnBattleEnd accepts the next result.
            CurMapScene.BattleEnd = false;
            Win = false;
        }

        /// <summary>
        /// Counts as ended when there is no current scene.
        /// </summary>
        public bool BattleEnd => CurMapScene == null || CurMapScene.BattleEnd;
        void OnBattleEnd(bool win)
        {
            // ClearScene sets BattleEnd, so a second or late end event for the same battle returns
            // here.
            if (CurMapScene == null || CurMapScene.BattleEnd)
            {
                Debug.Log($"error at OnBattleEnd clearscene CurMapScene = null {CurMapScene == null}");
                return;
            }

            Win = win;
            // A loss clears the player together with the other actors; a win keeps the player for
            // the next room.
            ClearScene(!win);
        }

        /// <summary>
        /// Becomes null when CloseMapScene closes the scene that is current.
        /// </summary>
        public static MapScene CurMapScene { get; private set; }


        void ClearScene(bool containPlayer)
        {
            // Set first so that OnBattleEnd rejects any further end events for this battle.
            CurMapScene.BattleEnd = true;
            SingletonObj<EventHub>.I.NotifyOnClearBattleEffect();
            MapMode = CurMapScene.MapRoomData.MapMode;
            CurMapScene.ClearMapSkillAndEffect();
            
            if (containPlayer)
            {
                ClearActors(containPlayer);
                // If the whole game is also over, the player's skills are removed after the actors
                // are cleared.
                if (LevelManager.I.GameEnd)
                {
                    SingletonObj<ActorManager>.I.ClearAllSkills(Player.GetPlayer());
                }
            }
            else
            {
                ClearActors(containPlayer);
            }

        }

        void DirectClearCurScene()
        {
            // Nothing to do with no scene, or when the scene is already hidden.
            if (CurMapScene == null || !CurMapScene.gameObject.activeInHierarchy)
            {
                return;
            }

            CurMapScene.BattleEnd = true;
            MapMode = CurMapScene.MapRoomData.MapMode;
            SingletonObj<EventHub>.I.NotifyOnClearBattleEffect();
            // noAni true makes ClearActors call AllActorClearEnd(true) right away, with no wait
            // and no scene-clear event.
            ClearActors(false, true);
        }

        void Update()
        {
        }

        public void OnGameEnd(Player p)
        {
            if (CurMapScene != null)
            {
                
                // The player is removed only while still placed on a map.
                if (p != null&&p.Map!=null)
                {
                    SingletonObj<ActorManager>.I.RemoveActor(p,"noani");
                }

                CurMapScene.BattleEnd = true;
                CloseMapScene(CurMapScene);
            }
        }

        /// <summary>
        /// Starts a clear. It sets OnClearScene, zeroes the effect wait and asks the scene to
        /// remove its actors. It then either starts the waiting coroutine or, with noAni, finishes
        /// at once.
        /// </summary>
        void ClearActors(bool containPlayer,bool noAni=false)
        {

            if (CurMapScene == null)
            {
                return;
            }
            var curMapScene = CurMapScene;

            OnClearScene = true;
            EffectWaitTime = 0;
            WaitCount = 0;
            curMapScene.Clear(containPlayer,noAni);
            // Any wait already running is stopped, so only one coroutine completes the clear.
            if (WaitClearCoroutine != null)
            {
                StopCoroutine(WaitClearCoroutine);
            }

            if (!noAni)
            {
                WaitClearCoroutine=StartCoroutine(WaitSceneClearEnd());
            }
            else
            {
                AllActorClearEnd(true);
            }
        }

        Coroutine WaitClearCoroutine;
        /// <summary>
        /// Keeps the longest length requested: calls with 1.5 and then 0.8 leave 1.5. Requests made
        /// while a clear is running are dropped.
        /// </summary>
        public void AddEffectWaitTime(float lenth)
        {
            if(OnClearScene)
                return;
            
            if (lenth > EffectWaitTime)
            {
                EffectWaitTime = lenth;
            }
        }

        /// <summary>
        /// WaitUntil calls this once per frame. It first counts EffectWaitTime down by the frame
        /// delta and then waits until no cached actor is active. For example, a 0.5 s wait at 60
        /// fps holds for about 30 frames.
        /// </summary>
        bool CheckSceneClearEnd()
        {
            EffectWaitTime -= Time.deltaTime;
            if (EffectWaitTime > 0)
            {
                return false;
            }
            // Clamped so that a negative remainder does not carry into the next clear.
            EffectWaitTime = 0;
            
            if (RemoveActorCache.Count > 0)
            {
                if (RemoveActorCache.Count(a => a.active) > 0)
                {
                    return false;
                }
            }

            return true;
        }

        IEnumerator WaitSceneClearEnd()
        {
            yield return new WaitUntil(CheckSceneClearEnd);
            
            AllActorClearEnd();
           
        }


        /// <summary>
        /// With noAninoEvent the scene closes and the player is restored in the same call, and no
        /// scene-clear event is raised. Otherwise MapMode and Win pick one of four endings.
        /// </summary>
        public void AllActorClearEnd(bool noAninoEvent=false)
        {
            RemoveActorCache.Clear();
            WaitClearCoroutine = null;
            if (noAninoEvent)
            {
                SingletonObj<ActorManager>.I.RemoveActor(Player.GetPlayer(),"noani");
                CloseMapScene(CurMapScene);
                RecoverPlayer();
                OnClearScene = false;
                SingletonObj<EventHub>.I.NotifyOnStopAllSE();
                return;
            }

            // Outside training there are three cases. A win with the game still going plays the
            // transition, restores the player and notifies. A win that ends the game plays the
            // transition and notifies without restoring the player. A loss closes the scene and
            // notifies with no transition.
            if (MapMode != MapMode.Train)
            {
                SingletonObj<EventHub>.I.NotifyOnStopAllSE();
                if (Win && !LevelManager.I.GameEnd)
                {
                    LevelTransAni.I.ShowOpenAni(() =>
                    {
                        SingletonObj<ActorManager>.I.RemoveActor(Player.GetPlayer(), "noani");
                        CloseMapScene(CurMapScene);
                        RecoverPlayer();
                        SingletonObj<EventHub>.I.NotifyOnSceneClearEnd(Win);
                    });
                }
                else if (Win)
                {
                    LevelTransAni.I.ShowOpenAni(() =>
                    {
                        SingletonObj<ActorManager>.I.RemoveActor(Player.GetPlayer(), "noani");
                        CloseMapScene(CurMapScene);
                        SingletonObj<EventHub>.I.NotifyOnSceneClearEnd(Win);
                    });
                }
                else
                {
                    CloseMapScene(CurMapScene);

                    SingletonObj<EventHub>.I.NotifyOnSceneClearEnd(Win);
                }
            }
            else
            {
                // A training clear returns to the lobby after the transition, with the player
                // restored.
                LevelTransAni.I.ShowOpenAni(()=>
                {
                    SingletonObj<ActorManager>.I.RemoveActor(Player.GetPlayer(),"noani");
                    CloseMapScene(CurMapScene);
                    SingletonObj<EventHub>.I.NotifyOnStopAllSE();
                    RecoverPlayer();
                    UIManager.Instance.ShowUIContent<UILobby>("UILobby").ShowUI();
                });
            }

            // Cleared once a branch is chosen, without waiting for the ShowOpenAni callbacks.
            OnClearScene = false;
        }

        /// <summary>
        /// Puts the player back at the position saved on entering the map with full HP and alive.
        /// It drops the shell, reapplies talents and daily skills, and adds the collision damage
        /// map function again.
        /// </summary>
        void RecoverPlayer()
        {
            Player.GetPlayer().Pos=PlayerOrlPos;
            Player a = Player.GetPlayer();
            SingletonObj<ActorManager>.I.ForceAddHp(a,a.MaxHP,false);
            PlayerManager.I.LoseShell(a.Shell);
            a.State = ActorState.Alive;
            a.SetTalent();
            a.SetDailySkill();//地图切换,每日技能出发条件重置
            Skill collisionSkill = SingletonObj<SkillFactory>.I.CreateMapFuncSkill("CollisionDamageFuncs",a);
            a.AddActorMapFuncs(collisionSkill as MapActorFuncs);
        }

        /// <summary>
        /// Saved by EnterMapScene(MapRoomData) before any scene switch; RecoverPlayer reads it.
        /// </summary>
        Pos PlayerOrlPos;

        MapRoomData OrlMap;
        
        /// <summary>
        /// Closes the current scene and loads the map asset under MapSceneTrans as a new MapScene.
        /// It then registers the scene by Tid and initialises it with the room data.
        /// </summary>
        public void AddNewScene(MapRoomData mapRoomData)
        {
            SingletonObj<MapRoomsManager>.I.EnterMapRoom(mapRoomData);
            MapData mapData = mapRoomData.MapData;
            if (CurMapScene != null)
            {
                Open_CloseScene(CurMapScene, false);
            }
    
            CurMapScene = AssetManager.LoadMap(mapData.Name,true,MapSceneTrans).AddComponent<MapScene>();
            CurMapScene.ID = mapRoomData.Tid;

            // Dictionary.Add throws if the Tid is already present; EnterMapScene avoids this by
            // checking the key first.
            MapScenes.Add(mapRoomData.Tid, CurMapScene);
            CurMapScene.Init(mapRoomData);
        }

        public void EnterMapScene(MapRoomData roomData)
        {
            // Saved before the switch so RecoverPlayer can return the player here.
            PlayerOrlPos = Player.GetPlayer().Pos;
            if (MapScenes.ContainsKey(roomData.Tid))
            {
                ReOpenMapScene(roomData.Tid);
            }
            else
            {
                AddNewScene(roomData);
            }
        }

        /// <summary>
        /// Builds a Normal-mode room from the difficulty row and enters it as a continued level.
        /// The battle-start event is raised from the close-animation callback.
        /// </summary>
        public void EnterMapSceneAndContinueBattle(int difID)
        {
            CsvDifficulty mapCsv = CsvManager.Instance.GetCsvDifficulty(difID);
            var roomData = new MapRoomData(AssetManager.LoadMapData(mapCsv.res), mapCsv);
            roomData.MapMode = MapMode.Normal;
            EnterMapScene(roomData);
            SingletonObj<EventHub>.I.NotifyContinueLevel(CurMapScene.MapRoomData);
            LevelTransAni.I.ShowCloseAni(() =>
            {
                SingletonObj<EventHub>.I.NotifyBattleStartWithLevel(CurMapScene.MapRoomData);
            });
        }


        /// <summary>
        /// A Train difficulty gives Train mode and every other difficulty gives Normal. nextLevel
        /// chooses between the next-level and plain creation events.
        /// </summary>
        public void EnterMapScene(int difID,bool nextLevel)
        {
            CsvDifficulty mapCsv = CsvManager.Instance.GetCsvDifficulty(difID);
            var roomData = new MapRoomData(AssetManager.LoadMapData(mapCsv.res), mapCsv);
            if (mapCsv.difficulty == Difficulty.Train)
            {
                roomData.MapMode = MapMode.Train;
            }
            else
            {
                roomData.MapMode = MapMode.Normal;
            }
            EnterMapScene(roomData);
            if (nextLevel)
            {
                SingletonObj<EventHub>.I.NotifyCreateNextLevel(CurMapScene.MapRoomData);
            }
            else
            {
                SingletonObj<EventHub>.I.NotifyCreateLevelByRoomData(CurMapScene.MapRoomData);
            }
            LevelTransAni.I.ShowCloseAni(() =>
            {
                // CurMapScene is read when the animation callback runs, not when it is scheduled.
                if (CurMapScene.IsTrainMode)
                {
                    SingletonObj<EventHub>.I.NotifyBatleStartWithOutLevel(CurMapScene.MapRoomData);
                }
                else
                {
                    SingletonObj<EventHub>.I.NotifyBattleStartWithLevel(CurMapScene.MapRoomData);
                }
            });
        }

        public void ReOpenMapScene(string mapID)
        {
            MapScene map;
            if (!MapScenes.TryGetValue(mapID, out map))
            {
                Debug.LogError(" can not find map  " + mapID);
            }

            if (CurMapScene != null)
            {
                Open_CloseScene(CurMapScene, false);
            }

            Open_CloseScene(map, true);
        }

        /// <summary>
        /// Opening order: activate, make current, enter the room, register, set up actors and
        /// settings, then announce that the map is complete.
        /// </summary>
        void Open_CloseScene(MapScene map, bool open)
        {
            if (open)
            {
                map.gameObject.SetActive(true);
                CurMapScene = map;
                SingletonObj<MapRoomsManager>.I.EnterMapRoom(map.MapRoomData);
                CurMapScene.Register();
                CurMapScene.InitActors();
                
                CurMapScene.InitSetting();
                SingletonObj<EventHub>.I.NotifyMapCreateCompleted();
            }
            else
            {
                CloseMapScene(map);
            }
        }

        /// <summary>
        /// Deactivates and unregisters the scene. CurMapScene is cleared only if this scene was the
        /// current one.
        /// </summary>
        public void CloseMapScene(MapScene map)
        {
            map.gameObject.SetActive(false);
            map.UnRegister();
            
            if (map == CurMapScene)
            {
                CurMapScene = null;
            }
        }

        public List<string> GetAllMapNames()
        {
            return MapScenes.Keys.ToList();
        }

        public void EnterTrainScene(Player p)
        {
            // Loads difficulty 10000 as a first level rather than a next level.
            EnterMapScene(10000, false);
        }

        public void ExitTrainScene()
        {
            // Uses the same path as the training-end event, which clears every actor except the
            // player.
            OnBattleEndWithTrain();
        }

    }
}
