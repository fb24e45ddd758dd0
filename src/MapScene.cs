/*
 * Builds one map room as a scene and keeps its game objects in step with logic events from
 * EventHub. Init finds the child transforms, subscribes every handler through Register, creates
 * the room's actors, builds walls, places the room, loads lights, and sets the camera area and
 * lighting. An actor's object goes from BorningActors (pooled, born animation running) to ActorDic
 * (after AfterActorBorn), then to DeathingActors (after OnRemoveActor) until the destroy event
 * drops it. Per-node dictionaries count live bullets, summons, melee and ray effects so callers
 * can check caps. UnRegister reverses Register and cancels pending time tasks.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Swift;
using System.Linq;
using System.Text;
using AnimationDradavio;

namespace Dradavio
{
    /// <summary>
    /// Scene side of one map room: IUpdate gives OnUpdate, hooked up through UIExt.RegUpdate in
    /// Register, and ITimeTask gives the TaskDic that AddTimeTask and SkillTimeEX.RemovetimeTask
    /// work on.
    /// </summary>
    public class MapScene : MonoBehaviour, IUpdate, ITimeTask
    {
        /// <summary>
        /// Child names under the Rotation node, joined with '/' in Init to build Find paths such as
        /// Rotation/Grid.
        /// </summary>
        private string Rotation = "Rotation", Grid = "Grid", MapActor = "MapActor",
            BattleActor = "BattleActor", Light = "Light", Effect = "Effect";

        /// <summary>
        /// Compared with MapSceneManager.CurMapScene.ID, so the actor add, remove and reborn
        /// handlers act only when this scene is the current one.
        /// </summary>
        public string ID { get; set; }

        public Transform MapActorTrans { get; private set; }

        public Transform BattleActorTrans { get; private set; }

        public Transform GridTrans { get; private set; }

        public Transform LightTrans { get; private set; }

        public Transform EffectTrans { get; private set; }

        /// <summary>
        /// A copy of EffectTrans made in Init; ClearMapSkillAndEffect destroys all of its children
        /// and leaves EffectTrans untouched.
        /// </summary>
        public Transform NoLogicEffect
        {
            get;
            set;
        }

        /// <summary>
        /// Each read runs a scene-wide GameObject.Find on this path, so hold on to the result when
        /// it is needed several times.
        /// </summary>
        public static Transform NotDestoryTran { get { return GameObject.Find("MapRoot" + '/' + "DontDestoryMapSceenTrans" + '/' + "Effect").transform; } }

        public AINavMeshMgr AINavMeshMgr { get; private set; }

        public MapData MapData { get; private set; }

        public Rect CameraArea { get; private set; }

        public MapRoomData MapRoomData { get; set; }

        /// <summary>
        /// Reads MapRoomData, so it only works after Init has assigned it.
        /// </summary>
        public bool IsTrainMode
        {
            get
            {
                return MapRoomData.MapMode == MapMode.Train;
            }
        }

        /// <summary>
        /// One pooled effect per live area skill; add and remove keep the SortingLayer values
        /// stacked, with the newest on top.
        /// </summary>
        public Dictionary<AreaSkill, AreaEffect> AreaEffectDic = new Dictionary<AreaSkill, AreaEffect>();

        public List<AreaEffect> NoSkillEffects = new List<AreaEffect>();

        /// <summary>
        /// Objects taken from the pool in OnAddActor that are not in ActorDic yet; AfterActorBorn
        /// moves them out, and Clear and RefreshAllPuppet release them directly.
        /// </summary>
        List<ActorObj> BorningActors = new List<ActorObj>();

        /// <summary>
        /// Objects already taken out of ActorDic by OnRemoveActor whose removal is still running;
        /// OnAfterAtorDestory drops them.
        /// </summary>
        List<ActorObj> DeathingActors = new List<ActorObj>();

        /// <summary>
        /// Live objects per summon node; CanAddSummon compares each list's count with the node's
        /// cap.
        /// </summary>
        public Dictionary<SkillNode, List<ActorObj>> SummonActorDic = new Dictionary<SkillNode, List<ActorObj>>();

        /// <summary>
        /// Actors whose objects have finished being born; GetActorObj and FindNearestActorFromPos
        /// see only these.
        /// </summary>
        public Dictionary<Actor, ActorObj> ActorDic = new Dictionary<Actor, ActorObj>();

        /// <summary>
        /// Objects OnActorReBorn can revive by their actor; AfterActorBorn also takes an object out
        /// of this list when it finishes being born.
        /// </summary>
        public List<ActorObj> HideObjs = new List<ActorObj>();

        /// <summary>
        /// One LightBase added to each Light2D in the loaded map light, so they can be faded and
        /// restored together.
        /// </summary>
        List<LightBase> EnvironmentLights = new List<LightBase>();

        GameObject EnvironmentLight;

        /// <summary>
        /// While true, damage numbers are no longer queued.
        /// </summary>
        public bool BattleEnd;

        Dictionary<SkillNode, List<BulletObj>> Bullets = new Dictionary<SkillNode, List<BulletObj>>();

        Dictionary<MeleeEffectNode, List<MeleeSkillEffectCtrlBase>> MeleeNodeEffectDic = new Dictionary<MeleeEffectNode, List<MeleeSkillEffectCtrlBase>>();

        Dictionary<RayEffectNode, List<ActorRayEffect>> RayEffectsDic = new Dictionary<RayEffectNode, List<ActorRayEffect>>();

        /// <summary>
        /// At most one pending damage-number batch per damaged actor; DelayFlyHp shows and removes
        /// it.
        /// </summary>
        Dictionary<Actor, ActorHpEffectData> HpFlyDelayDic = new Dictionary<Actor, ActorHpEffectData>();

        /// <summary>
        /// Magnet effects whose distance to their follower is checked every OnUpdate.
        /// </summary>
        List<ActorMagnetEffect> MagnetActors = new List<ActorMagnetEffect>();
        /// <summary>
        /// Added to every edge in SetCameraArea; at 0 it changes nothing.
        /// </summary>
        const float m_Gap = 0;

        bool pressed = false;
        /// <summary>
        /// Set in AfterActorBorn when the player's object is born; used as the magnet target, the
        /// formation-angle origin and the death ring centre, and cleared in UnRegister.
        /// </summary>
        ActorObj PlayerObj = null;
        private void Awake()
        {
        }

        /// <summary>
        /// Order matters: the transforms must exist before NoLogicEffect is copied, MapData before
        /// InitActors reads it, Register before actors are added so their add events reach
        /// OnAddActor, and the room position before InitSetting because SetCameraArea reads
        /// transform.position.
        /// </summary>
        public void Init(MapRoomData mapData)
        {
            MapActorTrans = this.transform.Find(Rotation + '/' + MapActor);
            BattleActorTrans = this.transform.Find(Rotation + '/' + BattleActor);
            GridTrans = this.transform.Find(Rotation + '/' + Grid);
            LightTrans = this.transform.Find(Rotation + '/' + Light);
            EffectTrans = this.transform.Find(Rotation + '/' + Effect);


            // Instantiate copies EffectTrans with all of its children, as a sibling under the same
            // parent.
            NoLogicEffect = Instantiate(EffectTrans, EffectTrans.parent);
            NoLogicEffect.name = "NoLogicEffect";

            this.MapData = mapData.MapData;
            MapRoomData = mapData;
            AINavMeshMgr = gameObject.AddComponent<AINavMeshMgr>();
            AINavMeshMgr.Init();
            Register();
            InitActors();

            // 创建地图
            if (mapData.RoomGrids == null)
            {
                // A room without grid data is built by the room-type builder instead of the
                // grid-based one.
                MapRoomTypeBuild.I.Build(mapData);
            }
            else
            {
                MapRoomBuild.I.BuildMapWall(mapData);//这个才是新的地图编辑器加载地方
            }

            // The room is moved into world position only after walls are built; the camera area
            // below depends on this position.
            this.transform.position = MapBuildHelper.CalculateMapWorldPos(mapData);

            // When no light asset is returned, EnvironmentLights stays empty and SetSceneLight
            // sets only the global light.
            EnvironmentLight = AssetManager.LoadMapLight(MapRoomData.MapResId, true, LightTrans);
            if (EnvironmentLight != null)
            {
                foreach (var light2d in EnvironmentLight.GetComponentsInChildren<UnityEngine.Rendering.Universal.Light2D>())
                {
                    EnvironmentLights.Add(light2d.gameObject.AddComponent<LightBase>());
                }
            }

            InitSetting();

            EventHub.I.NotifyMapCreateCompleted();
            Camera2D.Instance.SetPos();
        }
        /// <summary>
        /// Public so camera area and lights can be applied again; SetSceneLight restores the
        /// intensities that PlayerDieLight fades to zero.
        /// </summary>
        public void InitSetting()
        {
            SetCameraArea();
            SetSceneLight();
        }
        /// <summary>
        /// Creates a logic actor for each actor entry in MapData at its stored X and Y and hands it
        /// to ActorManager.
        /// </summary>
        public void InitActors()
        {
            foreach (var actorObjInfo in this.MapData.ActorObjs)
            {
               
                var actor = ActorFactory.I.CreateActor(actorObjInfo.ID, actorObjInfo.X, actorObjInfo.Y, null);
                // Actors with TID 9001 or 9004 are created but are not added to ActorManager.
                if (actor.TID == 9001 || actor.TID == 9004)
                {
                    continue;
                }
                ActorManager.I.AddActor(actor, null);
            }
        }

        /// <summary>
        /// Takes the map rectangle and moves each edge in by xGap or yGap; the room position
        /// cancels out of width and height. Example with camera rect x and y 0, room at (0,0) and a
        /// 100 by 50 map: x 15, y 8.4375, width 100 - 15 - 15 = 70, height 50 - 8.4375 - 8.4375 =
        /// 33.125.
        /// </summary>
        void SetCameraArea()
        {
            Rect rect;
            rect = new Rect();
            //相机初始化的时候 相机还没有正确的矩形大小
            float xGap = 15f + Camera2D.Instance.Camera.rect.x;
            float yGap = 8.4375f + Camera2D.Instance.Camera.rect.y;
            rect.x = xGap + m_Gap + this.transform.position.x;
            rect.y = yGap + m_Gap + this.transform.position.y;
            rect.width = this.MapData.Width + m_Gap - xGap - rect.x + this.transform.position.x;
            rect.height = this.MapData.Height + m_Gap - yGap - rect.y + this.transform.position.y;

            // A map narrower than twice xGap, or lower than twice yGap, would give a negative
            // size, so the area shrinks to zero instead.
            if (rect.width < 0)
            {
                rect.width = 0;
            }
            if (rect.height < 0)
            {
                rect.height = 0;
            }
            CameraArea = rect;
        }

        /// <summary>
        /// StartMove runs on every frame the object is within Range of its follower, not just on
        /// the first one.
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            foreach (var magnetActor in MagnetActors)
            {
                if (Vector3.Distance(magnetActor.transform.position, magnetActor.Follower.transform.position) <= magnetActor.Range)
                {
                    magnetActor.StartMove();
                }
            }
        }


        void AddToActorDic(Actor actor, ActorObj ao)
        {
            ActorDic.Add(actor, ao);
        }

        void RemoveFromActorDic(Actor actor)
        {
            ActorDic.Remove(actor);
        }

        /// <summary>
        /// Returns the live list itself, so callers see later changes and can change it.
        /// </summary>
        public List<ActorObj> GetBoringActorObjs { get { return BorningActors; } }

        /// <summary>
        /// Takes a pooled object for a new actor, adds shadow, animator, content and rotation, and
        /// lists it in BorningActors and the summon list. The actor then finishes either after its
        /// born animation or at once through AfterActorBorn.
        /// </summary>
        void OnAddActor(Actor actor)
        {
            // Events for actors of a room that is not the current scene are ignored.
            if (MapSceneManager.CurMapScene.ID != this.ID)
            {
                return;
            }
            var csvActor = CsvManager.Instance.GetCsvActor(actor.TID);
            if (csvActor == null)
            {
                Debug.LogError("null csvActor tid = " + actor.TID);
            }
            var prefabs = csvActor.prefab;

            ActorObj ao;

            // A summoned actor uses the prefab named by its summon node, and the csv prefab when
            // the pool has nothing under that name.
            if (actor.SummonEffectNode != null)
            {
                prefabs = actor.SummonEffectNode.GetOrganEffectSuffix();
                ao = GroupObjectPool<ActorObj>.I.Get(prefabs);
                if (ao == null)
                {
                    Debug.Log("can not find child prefabs " + prefabs);
                    ao = GroupObjectPool<ActorObj>.I.Get(csvActor.prefab);
                }
            }
            else
            {
                ao = GroupObjectPool<ActorObj>.I.Get(prefabs);
            }


            ao.transform.name = prefabs;

            ao.transform.name = actor.Csv.debugName;



            // Pooled objects keep their children, so the shadow is only created when none is there
            // yet; the size enum's integer value names the shadow sprite.
            if (csvActor.size != ActorSize.None && ao.ActorEffectDownTrans.Find("actor_shadow") == null)
            {
                GameObject shadow = new GameObject("actor_shadow", typeof(SpriteRenderer));
                shadow.transform.SetParent(ao.ActorEffectDownTrans);
                shadow.transform.localPosition =Vector3.zero;
                var sr = shadow.GetComponent<SpriteRenderer>();
                sr.sortingLayerName = "actor_shadow";
                sr.sprite = AssetManager.LoadActorShadow(((int)csvActor.size).ToString(),ao.gameObject);
            }

            if (csvActor.animationControl)//模板怪物 直接加载动画控制器额
            {
                var animator = ao.transform.GetComponentInChildren<Animator>();
                AnimatorOverrideController overrideController = null;
                // Summons load the override controller named by their node and fall back to
                // child_m_default; other actors use one named after their prefab.
                if (actor.SummonEffectNode != null)
                {
                    var childAniName = actor.SummonEffectNode.GetOrganEffectSuffix();
                    overrideController = AssetManager.LoadOverrideController(childAniName, ao.gameObject);
                    if (overrideController == null)
                    {
                        Debug.Log("can not find child animationControl " + childAniName);
                        overrideController = AssetManager.LoadOverrideController("child_m_default", ao.gameObject);
                    }
                }
                else
                {
                    overrideController = AssetManager.LoadOverrideController(prefabs, ao.gameObject);
                }
                animator.runtimeAnimatorController = overrideController;
                // The animation state machine is keyed by the actor's UID.
                AnimationStatesManager.Ins.CreatMachine<AnimatorMachine>(actor.UID, ao.gameObject);
            }
            ao.SetActor(actor);

            // Only the first map function that shows content is used.
            var c = actor.MapFuncs.FirstOrDefault(s => s is IActorShowContent) as IActorShowContent;
            if (c != null)
            {
                ao.SetContent(c);
            }

            if (actor.MapFuncs.FirstOrDefault(s => s is IShowActorScreenEdgeTips) is IShowActorScreenEdgeTips)
            {
                EventHub.I.NotifyOnShowActorSceenEdge(ao);
            }

            if (actor.Csv.drop_random_rotate)
            {
                // Random.Range with int arguments gives a whole number of degrees from 0 to 359.
                float angle = UnityEngine.Random.Range(0, 360);
                ao.transform.right = Utils.Rotate(ao.transform.right, angle);
            }
            // Listed as being born before Born starts, so Clear and RefreshAllPuppet can still
            // release the object if it never finishes.
            BorningActors.Add(ao);
            if (actor.SummonEffectNode != null)
            {
                var summonNote = actor.SummonEffectNode;
                List<ActorObj> list;
                if (!SummonActorDic.TryGetValue(summonNote, out list))
                {
                    list = new List<ActorObj>();
                    SummonActorDic.Add(summonNote, list);
                }
                SummonActorDic[summonNote].Add(ao);
            }

            // Animated actors wait for their born animation; finishing is left to the
            // OnAfterActorBorn event, which Register ties to AfterActorBorn. Others finish
            // straight away.
            if (csvActor.animationControl)
            {
                ao.Born();
            }
            else
            {
                AfterActorBorn(ao);
            }
        }
        /// <summary>
        /// A rebirth animation ends in the same finishing step as a first birth.
        /// </summary>
        void OnAfterReBornAnimationEnd(ActorObj obj)
        {
            AfterActorBorn(obj);
        }
        /// <summary>
        /// Makes a born object live: map functions, player camera and controller, collider mode,
        /// ActorDic entry, magnet, navigation, room data, then the end events. ActorDic.Add throws
        /// if the actor is already in it, so this must run once per birth.
        /// </summary>
        void AfterActorBorn(ActorObj actorObj)
        {
            var actor = actorObj.Actor;
            var csvActor = actor.Csv;
            actorObj.SetMap(this);

            // 在逻辑执行前创建，否则造成死循环
            actorObj.Actor.MapFuncs.ForEach(m=> { SkillManager.I.AddMapFunc(m, false); });
            // For the player, an existing PlayerController is reused or one is added; either way
            // the main camera follows it and it becomes PlayerController.Instance and PlayerObj.
            if (actor is Player)
            {
                var playerCtrl = actorObj.transform.GetComponent<PlayerController>();
                if (playerCtrl != null)
                {
                    Camera.main.GetComponent<Camera2D>().Target = playerCtrl.transform;
                }
                else
                {
                    playerCtrl = actorObj.gameObject.AddComponent<PlayerController>();
                    Camera.main.GetComponent<Camera2D>().Target = playerCtrl.transform;
                }
                playerCtrl.Regist();
                PlayerController.Instance = playerCtrl;
                PlayerObj = actorObj;
            }

            // Close without navigation turns each 2D collider off, OpenAndCanPass makes each one a
            // trigger, and any other type leaves the colliders as the prefab has them.
            if (csvActor.GetBoxColliderType != BoxColliderType.None)
            {
                foreach (var col in actorObj.GetComponentsInChildren<Collider2D>())
                {
                    if (csvActor.GetBoxColliderType == BoxColliderType.Close && !csvActor.navigation)
                    {
                        col.enabled = false;
                    }
                    else if (csvActor.GetBoxColliderType == BoxColliderType.OpenAndCanPass)
                    {
                        col.isTrigger = true;
                    }
                }
            }
            var player = actor as Player;
            if (player != null)
            {
                EventHub.I.NotifyOnAddOrganEffect(player);
            }

            if (HideObjs.Contains(actorObj))
            {
                HideObjs.Remove(actorObj);
            }
            AddToActorDic(actor, actorObj);
            BorningActors.Remove(actorObj);
            // An actor with a magnet map function is pulled toward the current PlayerObj.
            var magnetSkill = actor.MapFuncs.FirstOrDefault(s => s is IMagnet) as IMagnet;
            if (magnetSkill != null)
            {
                OnActorMagnet(actorObj, PlayerObj);
            }

            // Navigation, room data and the end events come last, so listeners find the object
            // already in ActorDic.
            this.AINavMeshMgr.AddActorNav(actorObj);
            MapRoomsManager.I.CurMapRoomData.AddActor(actor);
            EventHub.I.NotifyActorObjAddToMapEnd(actorObj);
            ActorManager.I.AfterActorAddToMapFromMapScene(actor);
        }

        /// <summary>
        /// Null node gives false, a node with no list yet gives true. The cap is cast to int, so a
        /// cap of 2.5 allows 2 live summons.
        /// </summary>
        public bool CanAddSummon(SummonEffectNode s_node)
        {
            if (s_node == null)
            {
                return false;
            }
            int maxNumber = (int)s_node.MaxSummonCount;
            List<ActorObj> list;
            if (!SummonActorDic.TryGetValue(s_node, out list))
            {
                return true;
            }
            return list.Count < maxNumber;
        }


        /// <summary>
        /// Moves an object from ActorDic to DeathingActors, pauses its navigation, stops its
        /// magnet, frees its summon slot and starts its removal with the given reason; ClearActor
        /// passes noani or sceneclear, everything else gets Die.
        /// </summary>
        void OnRemoveActor(Actor actor, string reason = "Die")//强引用不能删除记得
        {
            if (MapSceneManager.CurMapScene.ID != this.ID)
            {
                return;
            }
            // An actor not in ActorDic, still being born or already removed, is skipped.
            ActorObj ao = GetActorObj(actor);//由于死亡半透明流程延长 可能导致错误
            if (ao == null)
            {
                return;
            }
            EventHub.I.NotifyOnActorObjDestory(ao);
            RemoveFromActorDic(actor);
            DeathingActors.Add(ao);
            this.AINavMeshMgr.PauseActorNav(ao);
            var magnetEffect = ao.gameObject.GetComponent<ActorMagnetEffect>();
            if (magnetEffect != null)
            {
                MagnetActors.Remove(magnetEffect);
            }

            //召唤物 回收
            if (actor.SummonEffectNode != null)
            {
                var summonNote = actor.SummonEffectNode;
                List<ActorObj> list;
                // Taking the object out of its summon list is what lets CanAddSummon allow a new
                // summon.
                if (SummonActorDic.TryGetValue(summonNote, out list))
                {
                    list.Remove(ao);
                }
            }

            ao.OnRemove(reason);
        }

        /// <summary>
        /// Revives the hidden object that belongs to this actor and takes it out of HideObjs;
        /// finishing then goes through OnAfterReBornAnimationEnd.
        /// </summary>
        void OnActorReBorn(Actor actor)
        {
            if (MapSceneManager.CurMapScene.ID != this.ID)
            {
                return;
            }
            ActorObj target = null;
            foreach (var item in HideObjs)
            {
                if (item.Actor == actor)
                {
                    target = item;
                    break;
                }
            }

            target.Reborn();
            HideObjs.Remove(target);
        }

        /// <summary>
        /// Spawns every entry of the named formation around a spawn point from GetEnemyPos, turned
        /// to face the player.
        /// </summary>
        void OnNotifyEnemyFormation(string f)
        {
            var esd = AssetManager.LoadEnemyFormationSync(f);

            Vector3 enemyPos;
            // If finding the spawn point throws, enemies appear 20 units to the player's right,
            // and a report with level, formation and player position is queued; an error while
            // building that report is ignored.
            try
            {
                enemyPos = GetEnemyPos();
            }
            catch (Exception e)
            {
                enemyPos = Player.GetPlayer().Pos.ToV2() + new Vector2(20, 0);//防止卡死
                try
                {
                    var sb = new StringBuilder();
                    sb.AppendLine($"current level:{Player.GetPlayer().CurCsvLevel.tid}");
                    sb.AppendLine($"current formation:{f}");
                    sb.AppendLine($"current player pos:{Player.GetPlayer().Pos.ToV2()}");
                    BugReporter.Instance.FrameEndToReport($"{sb}\n{e.Message}", e.StackTrace);
                }
                catch { }
            }
            // Vector2.Angle has no sign and gives 0 to 180 degrees. A spawn point straight right
            // of the player gives 180, straight above gives 90, and with no PlayerObj the
            // formation is not turned.
            var angle = PlayerObj == null ? 0 : Vector2.Angle(Vector2.left, enemyPos - PlayerObj.transform.position);
            foreach (var info in esd.EnemyFormations)
            {
                var rotPos = Utils.Rotate(info.Position, angle);
                ActorFactory.I.CreateActorAndAdd(info.ID, enemyPos.x + rotPos.x, enemyPos.y + rotPos.y);


                // In boss-copy mode a second actor is spawned at the same spot for each Boss or
                // EpicBoss entry.
                if (Player.GetPlayer().BossCopy)
                {
                    var at = CsvManager.Instance.GetCsvActor(info.ID);
                    if (at != null)
                    {
                        if (at.monstertype == MonsterType.Boss || at.monstertype == MonsterType.EpicBoss)
                        {
                            ActorFactory.I.CreateActorAndAdd(info.ID, enemyPos.x + rotPos.x, enemyPos.y + rotPos.y);
                        }
                    }
                }

                // This sits inside the loop, so a boss formation plays the sound and raises the
                // event once per entry.
                if (esd.BossFormation)
                {
                    SoundManager.Instance.PlaySE("bossentrance",true);
                    EventHub.I.NotifyBossFormation();
                }
            }
        }

        /// <summary>
        /// Spawns each enemy ID near one spawn point, moved by up to 0.5 on each axis; the fallback
        /// point is the same as in OnNotifyEnemyFormation.
        /// </summary>
        void OnEndlessEnemyFormation(int[] enemies)
        {
            Vector3 enemyPos;
            try
            {
                enemyPos = GetEnemyPos();
            }
            catch (Exception e)
            {
                enemyPos = Player.GetPlayer().Pos.ToV2() + new Vector2(20, 0);//防止卡死
                try
                {
                    var sb = new StringBuilder();
                    sb.AppendLine($"current level:{Player.GetPlayer().CurCsvLevel.tid}");
                    sb.AppendLine($"current player pos:{Player.GetPlayer().Pos.ToV2()}");
                    BugReporter.Instance.FrameEndToReport($"{sb}\n{e.Message}", e.StackTrace);
                }
                catch { }
            }
            foreach (var enemy in enemies)
            {
                ActorFactory.I.CreateActorAndAdd(enemy, enemyPos.x + UnityEngine.Random.Range(-0.5f, 0.5f), enemyPos.y + UnityEngine.Random.Range(-0.5f, 0.5f));
                var  at = CsvManager.Instance.GetCsvActor(enemy);
                if (Player.GetPlayer().BossCopy)
                {
                    if (at.monstertype == MonsterType.Boss || at.monstertype == MonsterType.EpicBoss)
                    {
                        // The boss copy goes on the exact spawn point, with no random offset.
                        ActorFactory.I.CreateActorAndAdd(enemy, enemyPos.x, enemyPos.y);
                    }
                }
                // Each Boss or EpicBoss in the list plays the entrance sound and raises the boss
                // event.
                if(at.monstertype == MonsterType.Boss || at.monstertype == MonsterType.EpicBoss)
                {
                    SoundManager.Instance.PlaySE("bossentrance", true);
                    EventHub.I.NotifyBossFormation();
                }
            }
        }
        /// <summary>
        /// Four axis directions; index i goes with the angle sector angle_ranges[i] and the corner
        /// pair v2_ranges[i].
        /// </summary>
        static Vector2[] dirs = new Vector2[]
        {
            Vector2.right,
            Vector2.up,
            Vector2.left,
            Vector2.down,
        };
        /// <summary>
        /// The 90 degree sector around each axis, in degrees, counter-clockwise; later sectors go
        /// past 180 so joined arcs stay increasing.
        /// </summary>
        static (int,int)[] angle_ranges = new (int, int)[]
        {
            (-45,45),
            (45,135),
            (135,225),
            (225,315),
        };
        /// <summary>
        /// The start and end corner of each sector, counter-clockwise; joined arcs keep the first
        /// start and the last end.
        /// </summary>
        static (Vector2, Vector2)[] v2_ranges = new (Vector2, Vector2)[]
        {
            (new Vector2(1, -1),new Vector2(1, 1)),
            (new Vector2(1, 1),new Vector2(-1, 1)),
            (new Vector2(-1, 1),new Vector2(-1, -1)),
            (new Vector2(-1, -1),new Vector2(1, -1)),
        };
        /// <summary>
        /// Static scratch list shared by every MapScene and cleared at the start of GetEnemyPos.
        /// </summary>
        static List<int> waitForSelLst = new List<int>();
        static SRandom srandom = new SRandom();
        /// <summary>
        /// 获取地图范围内，玩家周围可生成敌人位置
        /// </summary>
        /// <returns></returns>
        public Vector2 GetEnemyPos()
        {
            // Finds a point 20 units from the player inside the map. It tests the four axis
            // points, joins the in-map ones into one counter-clockwise arc, then picks an angle
            // from the whole arc, from the sector the player moves toward, or from another in-map
            // sector.
            waitForSelLst.Clear();
            Vector2 pos = new Vector2(float.MinValue,float.MinValue);
            float enemy_r = 20f;
            var p = Player.GetPlayer();
            var playerPos = p.Pos.ToV2();
            
            var playerObj = PlayerObj;
            //四个顶点是否在地图内
            var fanlst = dirs.Map(d=> p.Pos.ToV2() + d * enemy_r);
            bool[] in_map = new bool[4];
            for(int i = 0; i < fanlst.Length; i++)
            {
                in_map[i] = MapEx.CheckPointInMap(this.MapRoomData, fanlst[i]);
            }
            int? first = null;
            // first ends as an index whose point is in the map while the point before it (index -
            // 1, wrapping) is not, which is where an in-map arc starts. Example: [true, true,
            // false, false] gives 0.
            in_map.ForEach((i, b) =>
            {
                if(b && !in_map[(i + in_map.Length - 1) % in_map.Length])
                {
                    first = i;
                }
            },()=>!first.HasValue);
            // When all four points are in or all are out, no such start exists and index 0 is
            // used.
            if (!first.HasValue)
            {
                first = 0;
            }
            var range = v2_ranges[first.Value];
            var a_range = angle_ranges[first.Value];
            // Joins following in-map sectors onto the arc. Example: [true, false, true, true]
            // starts at 2, adds 3 and 0, and gives (135, 45) with corners (-1,1) to (1,1). With
            // all four in, the arc is (-45, 315) and both corners are (1,-1).
            for (int i = 1; i < in_map.Length; i++)
            {
                var index = (i + first.Value) % in_map.Length;
                if (!in_map[index])
                {
                    break;
                }
                range = (range.Item1, v2_ranges[index].Item2);
                a_range = (a_range.Item1,angle_ranges[index].Item2);
            }
            // A wrapped arc such as (225,45) means 225..405; Range(225,45) would give (45,225].
            if (a_range.Item2 < a_range.Item1)
                a_range.Item2 += 360;
            // A standing player gets a random point anywhere on the in-map arc. A wave due on the
            // battle's first frame comes before the player's born state ends (it only runs once
            // time unfreezes), so a player not yet born counts as standing, as the caller allows.
            var p_dir = playerObj == null ? Vector2.zero : new Vector2(playerObj.MoveDir.x, playerObj.MoveDir.y);
            if (p_dir == Vector2.zero)
            {
                // pos starts at float.MinValue, outside any map, so the loop picks at least once;
                // it keeps picking whole-degree angles from the arc until the point is in the map.
                while (!MapEx.CheckPointInMap(this.MapRoomData, pos))
                {
                    var angle = UnityEngine.Random.Range(a_range.Item1, a_range.Item2) * Mathf.Deg2Rad;
                    pos = new Vector2(enemy_r * Mathf.Cos(angle), enemy_r * Mathf.Sin(angle)) + playerPos;
                }

                return pos;
            }

            //移动方向与3/4的四边形相交
            if(Vector2.SignedAngle(p_dir,range.Item2) < 0 && range.Item1 != range.Item2)
            {
                while (!MapEx.CheckPointInMap(this.MapRoomData, pos))
                {
                    var angle = UnityEngine.Random.Range(a_range.Item1, a_range.Item2) * Mathf.Deg2Rad;
                    pos = new Vector2(enemy_r * Mathf.Cos(angle), enemy_r * Mathf.Sin(angle)) + playerPos;
                }
                return pos;
            }
            //移动方向与四边形不相交

            int moveIndex = -1;
            bool found = false;
            // Any non-zero direction is within 45 degrees of one of the four axes, so moveIndex is
            // always set; the small extra margin lets an exact diagonal match.
            dirs.ForEach((i, dir) => {
                if(Vector2.Angle(dir,p_dir) < 45.001)
                {
                    moveIndex = i;
                    found = true;
                }
            }, () => !found);
            //一半一半随机取
            if (in_map[moveIndex] && UnityEngine.Random.Range(0,2) == 0)
            {
                var a_index = angle_ranges[moveIndex];
                while (!MapEx.CheckPointInMap(this.MapRoomData,pos))
                {
                    var angle = UnityEngine.Random.Range(a_index.Item1, a_index.Item2) * Mathf.Deg2Rad;
                    pos = new Vector2(enemy_r * Mathf.Cos(angle), enemy_r * Mathf.Sin(angle)) + playerPos;
                }
                return pos;
            }

            //从该方向的两边随机取
            in_map[moveIndex] = false;
            for (int i = 0; i < in_map.Length; i++)
            {
                if (in_map[i] == true)
                {
                    waitForSelLst.Add(i);
                }
            }
            if (waitForSelLst.Count == 0)
                waitForSelLst.Add(first.Value);
            var angle_sel = angle_ranges[waitForSelLst.GetRandomOne(srandom)];
            while (!MapEx.CheckPointInMap(this.MapRoomData, pos))
            {
                var angle = UnityEngine.Random.Range(angle_sel.Item1, angle_sel.Item2) * Mathf.Deg2Rad;
                pos = new Vector2(enemy_r * Mathf.Cos(angle), enemy_r * Mathf.Sin(angle)) + playerPos;
            }
            return pos;
        }

        /// <summary>
        /// Sets the global light from the map's RGB and intensity and brings each environment light
        /// back to its own intensity.
        /// </summary>
        void SetSceneLight()
        {
            GlobalLight.I.SetGlobalLight(new Color(MapData.GL_R, MapData.GL_G, MapData.GL_B), MapData.GL_Intensity);
            foreach (var item in EnvironmentLights)
            {
                item.RecoverIntensity();
            }
        }

        /// <summary>
        /// Moves the dying actor to the actor_single layer, so it stays visible while the global
        /// and environment lights fade to 0 over time.
        /// </summary>
        public void PlayerDieLight(ActorObj actorobj, float time)
        {
            actorobj.SetSortLayer("actor_single");
            GlobalLight.I.Fade(time, 0);
            foreach (var item in EnvironmentLights)
            {
                item.Fade(time, 0);
            }
        }

        /// <summary>
        /// Places a pooled area effect at the skill position, or at the follow transform for an
        /// aura, then puts it on top of the others. Dictionary.Add throws if the skill already has
        /// an effect.
        /// </summary>
        void OnAddAreaSkill(AreaSkill skill)
        {
            var effectId = (skill.ReleaseNode as BuffEffectNode).GetMutationAniAreaEffect(skill);
            var node = GroupObjectPool<AreaEffect>.I.Get(effectId);
            var atm = skill as AreaSkillAura;
            if (atm == null)
            {
                node.transform.position = skill.Pos;
            }
            else
            {
                node.transform.position = atm.FollowTrans.position;
            }

            AreaEffectDic.Add(skill, node);
            node.Init(skill);

            if (AreaEffectDic.Count == 0)
            {
                Debug.Log("abnormal effect add");
                return;
            }
            // The maximum is taken after the new node is in the dictionary, so it counts the value
            // Init gave it. Example: layers 1 and 2 and a new node at 0 give the new node 3.
            var maxSortingLayer = AreaEffectDic.Values.Max(e => e.SortingLayer);
            node.SortingLayer = maxSortingLayer + 1;

            EventHub.I.NotifyAddAreaObj(node);
        }

        /// <summary>
        /// Stops the skill's effect and moves each higher effect down one layer. Example: layers 1,
        /// 2, 3 with 2 removed become 1, 2.
        /// </summary>
        void OnRemoveAreaSkill(AreaSkill skill)
        {
            AreaEffect node;
            if (!AreaEffectDic.TryGetValue(skill, out node))
            {
                return;
            }
            AreaEffectDic.Remove(skill);
            node.StopEffect();
            foreach (var iter in AreaEffectDic.Values)
            {
                if (iter.SortingLayer > node.SortingLayer)
                {
                    iter.SortingLayer--;
                }
            }
        }

        /// <summary>
        /// Unknown effects are ignored, so a second removal does nothing.
        /// </summary>
        void OnRemoveNoSkillAreaEffect(AreaEffect effect)
        {
            if (!NoSkillEffects.Contains(effect))
            {
                return;
            }
            NoSkillEffects.Remove(effect);
        }

        /// <summary>
        /// Places an area effect that has no skill behind it and starts it with its own duration
        /// and range.
        /// </summary>
        void OnAddNoSkillAreaEffect(string id, float duration, float range, Vector2 pos)
        {
            var effect = GroupObjectPool<AreaEffect>.I.Get(id);
            effect.transform.position = pos;
            effect.Init(duration, range);
            NoSkillEffects.Add(effect);
        }

        /// <summary>
        /// Looks up the beam's resource through its csv row and starts a pooled beam between the
        /// two transforms for the skill's duration.
        /// </summary>
        void OnAddBeam(BeamSkill skill, Transform start, Transform end, BeamSkill.UpdateType type)
        {
            var id = skill.BeamID;
            var csvBeam = CsvManager.Instance.GetCsvBeam(id);
            BeamObj obj = GroupObjectPool<BeamObj>.I.Get(csvBeam.res);
            obj.Init(skill, skill.Releaser, id, start, end, type, skill.duration);
            EventHub.I.NotifyOnBeamObjEffect(obj);
        }

        /// <summary>
        /// Names the pooled projectile after its script and places it before Init and the attack
        /// start, which receive the same start position.
        /// </summary>
        void OnProjectileShoot(ProjectileNode node, ProjectileDataWrap wrap)
        {
            var one = ObjectPool<ProjectileNodeObj>.I.Get();

            one.gameObject.name = node.CsvSkillNode.script_name.ToString();
            var startPos = wrap.startPos;
            one.transform.position = startPos;
            one.Init(wrap.Atker, node);
            one.OnNormalAttack(startPos, wrap);
        }

        /// <summary>
        /// Only bullets whose skill node is a ProjectileNode are counted; any other bullet is
        /// ignored here.
        /// </summary>
        void OnBulletAdd(BulletObj obj)
        {
            var key = obj.SkillNode as ProjectileNode;
            if (key == null)
            {
                return;
            }
            List<BulletObj> list;
            if (Bullets.TryGetValue(key, out list))
            {
                list.Add(obj);
            }
            else
            {
                Bullets[key] = list = new List<BulletObj>() { obj };
            }
        }

        /// <summary>
        /// 帧率限制子弹数量
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool CanAddBulletByFrameCount(ProjectileNode key)
        {
            // Null key gives false, a node with no bullets yet gives true, and otherwise the live
            // count must be below MaxBulletCount. Example: cap 50 with 50 live gives false.
            if (key == null)
            {
                return false;
            }
            List<BulletObj> list;
            if (Bullets.TryGetValue(key, out list))
            {
                if (list.Count >= key.MaxBulletCount)
                {
                    var bo = list[0];
                    int curFrameCount = GameDriver.I.FrameCount;
                    int bornFrame = bo.BornFrame;
                    return false;
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Removal uses the node as it is, so bullets never counted by OnBulletAdd find no list and
        /// nothing changes.
        /// </summary>
        void OnBulletReleased(BulletObj obj)
        {
            var key = obj.SkillNode;
            List<BulletObj> list;
            if (Bullets.TryGetValue(key, out list))
            {
                list.Remove(obj);
            }
        }

        /// <summary>
        /// Entry 36 uses a fan-shape hit scaled by the skill's range; others use a named animation
        /// scaled to range / 4 for entry 38 and range / 3 otherwise. Example: range 6 gives 6, 1.5
        /// and 2.
        /// </summary>
        void OnMeleeSkillAttack(MeleeEffectNode node, Actor atker, Vector3 hitDir, Vector3 pos)
        {
            MeleeSkillEffectCtrlBase meleeObj = null;
            if (node.CsvSkillNode.entry == 36)
            {
                meleeObj = ObjectPool<MeleeFanShapeHit>.I.Get();
                float f = node.Range(atker);
                meleeObj.transform.localScale = new Vector3(f, f, 1);
            }
            else
            {
                meleeObj = GroupObjectPool<MeleeHitAnimationCtrl>.I.Get(node.GetMutationAniNameMeleeOrProjectile());
                float meleeSzie = 1f;
                if (node.CsvSkillNode.entry == 38)
                {
                    meleeSzie = node.Range(atker) / 4;
                }
                else
                {
                    meleeSzie = node.Range(atker) / 3;
                }
                meleeObj.transform.localScale = new Vector3(meleeSzie, meleeSzie, 1);
            }
            List<MeleeSkillEffectCtrlBase> list;
            if (!MeleeNodeEffectDic.TryGetValue(node, out list))
            {
                list = new List<MeleeSkillEffectCtrlBase>();
                MeleeNodeEffectDic.Add(node, list);
            }
            // Counted per node before placement, so CheckMeleeCanAdd sees the new effect right
            // away.
            list.Add(meleeObj);
            meleeObj.transform.position = pos;
            meleeObj.Init(node, atker, hitDir);
        }

        /// <summary>
        /// Takes a finished melee effect out of its node's count; a null node or a node without a
        /// list is only logged.
        /// </summary>
        void OnMeleeEffectRelease(MeleeSkillEffectCtrlBase effect)
        {
            if (effect.SkillNode == null)
            {
                Debug.Log("null node melee_effect");
                return;
            }
            List<MeleeSkillEffectCtrlBase> list;
            if (MeleeNodeEffectDic.TryGetValue(effect.SkillNode, out list))
            {
                list.Remove(effect);
            }
            else
            {
                Debug.Log(string.Format("miss key {0} OnMeleeEffectRelease", effect.SkillNode));
            }
        }

        /// <summary>
        /// No list yet gives true; otherwise at most 200 live melee effects per node.
        /// </summary>
        public bool CheckMeleeCanAdd(MeleeEffectNode node)
        {
            List<MeleeSkillEffectCtrlBase> list;
            if (!MeleeNodeEffectDic.TryGetValue(node, out list))
            {
                return true;
            }
            return list.Count < 200;
        }

        /// <summary>
        /// A ray needs the owner's live object, found through ActorDic, and a release node; the
        /// pooled ray named ray_ plus the node's suffix hangs under the owner's lower effect
        /// transform on the owner's sort layer.
        /// </summary>
        void OnAddActorRaySkill(ActorRaySkill raySkill)
        {
            ActorObj ao = GetActorObj(raySkill.Owner);
            if (ao == null)
            {
                return;
            }
            RayEffectNode key = raySkill.ReleaseNode;
            if (key == null)
            {
                Debug.Log("null raynode at effect");
                return;
            }
            List<ActorRayEffect> list;
            if (!RayEffectsDic.TryGetValue(key, out list))
            {
                list = new List<ActorRayEffect>();
                RayEffectsDic.Add(key, list);
            }

            var mutationSuffix = raySkill.ReleaseNode.GetMutationSuffix();

            ActorRayEffect one = GroupObjectPool<ActorRayEffect>.I.Get("ray_" + mutationSuffix);
            list.Add(one);
            one.Init(raySkill, ao.ActorEffectDownTrans, ao.GetActorSortLayer);
        }

        void OnRayEffectRelease(RayEffectNode node, ActorRayEffect effect)
        {
            List<ActorRayEffect> list;
            if (RayEffectsDic.TryGetValue(node, out list))
            {
                list.Remove(effect);
            }
            else
            {
                Debug.Log(string.Format("miss key OnRayEffectRelease {0}", node));//因为附魔条件保存时没有把值变成下一级，导致攻击实体先观察buff状态变化再走了killstatuchange，导致获得的node是老的。改附魔update前之后存buff2node映射 index
            }
        }

        /// <summary>
        /// No list yet gives true; otherwise at most 200 live ray effects per node.
        /// </summary>
        public bool CheckRayCanAdd(RayEffectNode node)
        {
            List<ActorRayEffect> list;
            if (!RayEffectsDic.TryGetValue(node, out list))
            {
                return true;
            }
            return list.Count < 200;
        }
        /// <summary>
        /// Returns null for actors still being born, hidden or dying, because they are not in
        /// ActorDic.
        /// </summary>
        public ActorObj GetActorObj(Actor actor)
        {
            ActorObj ao = null;
            if (ActorDic.TryGetValue(actor, out ao))
            {
                return ao;
            }
            return null;
        }

        /// <summary>
        /// Scans every live object once; a null filter accepts all. It returns null when nothing
        /// passes, and on equal distances the first one found is kept.
        /// </summary>
        public ActorObj FindNearestActorFromPos(Vector3 pos, Predicate<ActorObj> filter = null)
        {
            float minDis = float.MaxValue;
            ActorObj ret = null;
            foreach (var iter in ActorDic)
            {
                var ao = iter.Value;
                if (filter == null || filter(ao))
                {
                    var offset = Vector3.Distance(pos, ao.transform.position);
                    if (offset < minDis)
                    {
                        minDis = offset;
                        ret = ao;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Places the death ring at the player's position, within bounds that are the outer wall
        /// shrunk by half the ring's start size plus 0.2. Example: wall xMin 0 and start width 10
        /// give xMin 5.2.
        /// </summary>
        void OnAddDeathRing()
        {
            var obj = AssetManager.LoadDeathRingObjSync(true, EffectTrans);
            var pos = PlayerObj.transform.position;
            var config = GameConfig.Instance;
            var xMin = MapRoomData.RectOutWall.xMin + config.DeathRingStartWidth / 2 + 0.2f;
            var xMax = MapRoomData.RectOutWall.xMax - config.DeathRingStartWidth / 2 - 0.2f;
            var yMax = MapRoomData.RectOutWall.yMax - config.DeathRingStartHeight / 2 - 0.2f;
            var yMin = MapRoomData.RectOutWall.yMin + config.DeathRingStartHeight / 2 + 0.2f;
            pos.x = pos.x.SetMin(xMin);
            pos.x = pos.x.SetMax(xMax);
            pos.y = pos.y.SetMin(yMin);
            pos.y = pos.y.SetMax(yMax);
            obj.transform.position = pos;
        }

        /// <summary>
        /// Player damage and damage after battle end are skipped. Other hits within a 0.1 second
        /// window add into one pending batch per actor. Example: 30 normal, 50 crit and 20 normal
        /// show as 50 and crit 50.
        /// </summary>
        void OnExcuteDamageResult(DamageCalcResult r)
        {
            if (r.Damaged is Player)
            {
                return;
            }
            if (BattleEnd)
            {
                return;
            }
            ActorHpEffectData data;
            if (!HpFlyDelayDic.TryGetValue(r.Damaged, out data))
            {
                data = ObjectPool<ActorHpEffectData>.I.Get();
                data.HpDelayCoroutine = StartCoroutine(DelayFlyHp(r.Damaged));
                HpFlyDelayDic.Add(r.Damaged, data);
            }

            if (r.crit)
            {
                data.DelayCirtHpSum += r.Damage;
            }
            else
            {
                data.DelayNormalHpSum += r.Damage;
            }
        }

        /// <summary>
        /// Waits 0.1 seconds with WaitForSecondsWithFreeze, shows the normal sum at the actor's
        /// centre and the crit sum 0.5 higher when both exist, then removes the entry and returns
        /// the data to the pool.
        /// </summary>
        IEnumerator DelayFlyHp(Actor actor)
        {
            yield return new WaitForSecondsWithFreeze(0.1f);
            if (BattleEnd)
            {
                yield return 0;
            }
            var data = HpFlyDelayDic[actor];
            Vector3 pos = actor.CenterPoint.ToV3();
            if (data.DelayNormalHpSum > 0)
            {
                var fly = ObjectPool<HpFlyEffect>.I.Get();
                fly.transform.position = pos;
                fly.SetValue(data.DelayNormalHpSum, false);
            }
            if (data.DelayCirtHpSum > 0)
            {
                var fly = ObjectPool<HpFlyEffect>.I.Get();
                var offset = new Vector3(0, 0);
                if (data.DelayNormalHpSum > 0)
                {
                    offset = new Vector3(0, 0.5f);
                }
                fly.transform.position = pos + offset;
                fly.SetValue(data.DelayCirtHpSum, true);
            }
            HpFlyDelayDic.Remove(actor);
            ObjectPool<ActorHpEffectData>.I.Release(data);
        }


        /// <summary>
        /// Points the object's magnet at toActor and lists it for OnUpdate. The range is 2.5 × (1 +
        /// bonus): a player's bonus is its purchased loot range / 10000, so 2000 gives 3.0, and any
        /// other target gets a bonus of 1, giving 5.0.
        /// </summary>
        void OnActorMagnet(ActorObj formActor, ActorObj toActor)
        {
            if (formActor == toActor)
            {
                return;
            }
            var magnetEffect = formActor.transform.GetComponent<ActorMagnetEffect>();
            if (magnetEffect == null)
            {
                magnetEffect = formActor.gameObject.AddComponent<ActorMagnetEffect>();
            }
            magnetEffect.SetMagnet(formActor, toActor);
            var playerAdd = 1f;
            var player = toActor.Actor as Player;
            if (player != null)
            {
                playerAdd = player.GetPurchasedValue(PurchaseType.LootCellRange) / 10000f;
            }
            magnetEffect.Range = 2.5f * (1 + playerAdd);
            MagnetActors.Add(magnetEffect);
        }

        public void Destroy()
        {

        }

        /// <summary>
        /// Keeps Register and UnRegister from adding or removing the handlers twice.
        /// </summary>
        bool register = false;
        /// <summary>
        /// Mirrors Register, then cancels each pending time task, forgets pending dummy respawns
        /// and clears PlayerObj.
        /// </summary>
        public void UnRegister()
        {
            if (!register)
            {
                return;
            }
            register = false;
            EventHub.I.OnAddActor -= OnAddActor;
            EventHub.I.OnRemoveActor -= OnRemoveActor;
            EventHub.I.OnEnemyFormation -= OnNotifyEnemyFormation;
            EventHub.I.OnEndlessEnemyFormation -= OnEndlessEnemyFormation;
            EventHub.I.OnAddAreaSkill -= OnAddAreaSkill;
            EventHub.I.OnRemoveAreaSkill -= OnRemoveAreaSkill;
            EventHub.I.OnAddNoSkillAreaEffect -= OnAddNoSkillAreaEffect;
            EventHub.I.OnRemoveNoSkillAreaEffect -= OnRemoveNoSkillAreaEffect;
            EventHub.I.OnAddBeam -= OnAddBeam;
            EventHub.I.OnActorReBorn -= OnActorReBorn;
            EventHub.I.OnAfterActorBorn -= AfterActorBorn;
            EventHub.I.OnAddDeathRing -= OnAddDeathRing;
            EventHub.I.OnExcuteDamageResult -= OnExcuteDamageResult;
            EventHub.I.OnAfterReBornAnimationEnd -= OnAfterReBornAnimationEnd;
            EventHub.I.OnProjectileShoot -= OnProjectileShoot;
            EventHub.I.OnMeleeAttack -= OnMeleeSkillAttack;
            EventHub.I.OnBattleStart -= OnBattleStart;
            EventHub.I.OnAfterAtorDestory -= OnAfterAtorDestory;

            EventHub.I.OnScreenResolutionChanged -= SetCameraArea;

            EventHub.I.OnBulletAdd -= OnBulletAdd;
            EventHub.I.OnBulletReleased -= OnBulletReleased;
            EventHub.I.OnMeleeEffectRelease -= OnMeleeEffectRelease;
            EventHub.I.OnAddActorRaySkill -= OnAddActorRaySkill;
            EventHub.I.OnRayEffectRelease -= OnRayEffectRelease;


            UIExt.RegUpdate(this, false);


            EventHub.I.AfterActorDied -= AfterActorDied;
            EventHub.I.OnRefreshPuppeg -= RefreshAllPuppet;

            EventHub.I.OnCreatActorWithMaxHP -= OnCreatActorWithMaxHP;

            EventHub.I.OnMagnetAll -= OnMagnetAll;
            // The keys are copied first, so the loop does not walk TaskDic while tasks are removed
            // from it.
            foreach (var item in TaskDic.Keys.ToArray())
            {
                SkillTimeEX.RemovetimeTask(this, item);
            }
            WaitActorTaskDic.Clear();
            PlayerObj = null;
        }

        void OnBattleStart(MapRoomData obj)
        {

        }

        /// <summary>
        /// Called from Init; a second call does nothing while handlers are still registered.
        /// </summary>
        public void Register()
        {
            if (register)
            {
                return;
            }
            register = true;
            EventHub.I.OnAddActor += OnAddActor;
            EventHub.I.OnRemoveActor += OnRemoveActor;
            EventHub.I.OnEnemyFormation += OnNotifyEnemyFormation;
            EventHub.I.OnEndlessEnemyFormation += OnEndlessEnemyFormation;
            EventHub.I.OnAddAreaSkill += OnAddAreaSkill;
            EventHub.I.OnRemoveAreaSkill += OnRemoveAreaSkill;
            EventHub.I.OnAddNoSkillAreaEffect += OnAddNoSkillAreaEffect;
            EventHub.I.OnRemoveNoSkillAreaEffect += OnRemoveNoSkillAreaEffect;
            EventHub.I.OnAddBeam += OnAddBeam;
            EventHub.I.OnActorReBorn += OnActorReBorn;
            EventHub.I.OnAfterActorBorn += AfterActorBorn;
            EventHub.I.OnAddDeathRing += OnAddDeathRing;
            EventHub.I.OnExcuteDamageResult += OnExcuteDamageResult;
            EventHub.I.OnAfterReBornAnimationEnd += OnAfterReBornAnimationEnd;
            EventHub.I.OnProjectileShoot += OnProjectileShoot;
            EventHub.I.OnMeleeAttack += OnMeleeSkillAttack;
            EventHub.I.OnBattleStart += OnBattleStart;
            EventHub.I.OnAfterAtorDestory += OnAfterAtorDestory;

            EventHub.I.OnScreenResolutionChanged += SetCameraArea;

            EventHub.I.OnBulletAdd += OnBulletAdd;
            EventHub.I.OnBulletReleased += OnBulletReleased;
            EventHub.I.OnMeleeEffectRelease += OnMeleeEffectRelease;
            EventHub.I.OnAddActorRaySkill += OnAddActorRaySkill;
            EventHub.I.OnRayEffectRelease += OnRayEffectRelease;

            EventHub.I.AfterActorDied += AfterActorDied;
            EventHub.I.OnRefreshPuppeg += RefreshAllPuppet;

            EventHub.I.OnCreatActorWithMaxHP += OnCreatActorWithMaxHP;

            EventHub.I.OnMagnetAll += OnMagnetAll;

            UIExt.RegUpdate(this, true);
        }

        /// <summary>
        /// Starts every listed magnet at once, whatever its distance.
        /// </summary>
        private void OnMagnetAll()
        {
            foreach (var magnetEffect in MagnetActors)
            {
                magnetEffect.StartMove();
            }
        }

        private void OnAfterAtorDestory(ActorObj obj)
        {
            DeathingActors.Remove(obj);
        }

        /// <summary>
        /// Puts live, hidden and born objects into MapSceneManager.Instance.RemoveActorCache,
        /// skipping the player unless containPlayer is set. A dying player is queued; other dying
        /// objects are released here only in training mode. Then the actors are removed and pending
        /// damage coroutines are stopped.
        /// </summary>
        public void Clear(bool containPlayer, bool noAni)
        {
            foreach (var iter in ActorDic.ToArray())
            {
                var actorobj = iter.Value;
                if (!containPlayer)
                {
                    if (actorobj.Actor is Player)
                    {
                        continue;
                    }
                }
                MapSceneManager.Instance.RemoveActorCache.Add(actorobj);
            }

            foreach (var hide in HideObjs.ToArray())
            {
                if (!containPlayer)
                {
                    if (hide.Actor is Player)
                    {
                        continue;
                    }
                }

                MapSceneManager.Instance.RemoveActorCache.Add(hide);
            }
            foreach (var born in BorningActors.ToArray())
            {
                if (!containPlayer)
                {
                    if (born.Actor is Player)
                    {
                        continue;
                    }
                }
                MapSceneManager.Instance.RemoveActorCache.Add(born);
            }

            foreach(var death in DeathingActors.ToArray())
            {
                if (!containPlayer)
                {
                    if (death.Actor is Player)
                    {
                        continue;
                    }
                }
                if (death.Actor is Player)
                {
                    MapSceneManager.Instance.RemoveActorCache.Add(death);
                }
                else
                {
                    if (IsTrainMode)
                    {
                        death.ReleaseActorObj();
                    }
                }
            }

            ClearActor(containPlayer, noAni);

            foreach (var hp in HpFlyDelayDic.Values.ToArray())
            {
                StopCoroutine(hp.HpDelayCoroutine);
            }
        }
        /// <summary>
        /// Live and hidden actors are removed through ActorManager with reason noani or sceneclear;
        /// born objects, not yet in ActorDic, are released directly. The three lists are then
        /// emptied completely, player entries included.
        /// </summary>
        void ClearActor(bool containPlayer, bool noAni)
        {
            var reason = noAni ? "noani" : "sceneclear";
            foreach (var item in ActorDic.ToArray())
            {
                var actorObj = item.Value;
                if (!containPlayer)
                {
                    if (actorObj.Actor is Player)
                    {
                        continue;
                    }
                }
                ActorManager.I.RemoveActor(actorObj.Actor, reason);
            }
            foreach (var item in HideObjs.ToArray())
            {
                if (!containPlayer)
                {
                    if (item.Actor is Player)
                    {
                        continue;
                    }
                }
                ActorManager.I.RemoveActor(item.Actor, reason);
            }
            HideObjs.Clear();
            foreach (var item in BorningActors.ToArray())
            {
                if (!containPlayer)
                {
                    if (item.Actor is Player)
                    {
                        continue;
                    }
                }

                item.ReleaseActorObj();
            }
            BorningActors.Clear();

            DeathingActors.Clear();
        }

        /// <summary>
        /// The keys are copied because each removal can call back into OnRemoveAreaSkill and change
        /// AreaEffectDic.
        /// </summary>
        public void ClearMapSkillAndEffect()
        {
            foreach (var item in AreaEffectDic.Keys.ToArray())
            {
                SkillManager.I.RemoveAreaSkill(item);//让技能自己释放自己
            }
            NoLogicEffect.DestroyAllChildren();
        }

        /// <summary>
        /// Time tasks keyed by task ID, as ITimeTask needs.
        /// </summary>
        public Dictionary<string, Action> TaskDic { get { return taskDic; } }
        protected Dictionary<string, Action> taskDic = new Dictionary<string, Action>();

        GameData GD { get { return GameData.GetData(); } }
        /// <summary>
        /// Dead training dummy to its pending respawn task ID, or an empty string when respawn is
        /// set to Never.
        /// </summary>
        Dictionary<Actor, string> WaitActorTaskDic = new Dictionary<Actor, string>();
        /// <summary>
        /// In training mode only, actors with csv tid 20025 get the max HP from the chosen training
        /// HP option, and changeRes is set.
        /// </summary>
        private void OnCreatActorWithMaxHP(CsvActor csv, ref int maxHP, ref bool changeRes)
        {
            if (MapRoomData.MapMode != MapMode.Train)
            {
                return;
            }
            if (csv.tid != 20025)
            {
                return;
            }
            maxHP = UITrainingSetting.TrainHPOptionDic[GD.TrainHPOption];
            changeRes = true;
        }

        /// <summary>
        /// In training mode, a dead tid 20025 actor gets a respawn after the delay chosen in the
        /// settings; the task reborns it and removes its entry. Deaths during a refresh and repeat
        /// deaths are skipped.
        /// </summary>
        private void AfterActorDied(Actor actor)
        {
            if (MapRoomData.MapMode != MapMode.Train)
            {
                return;
            }
            if (OnRefresh)
            {
                return;
            }
            if (actor.Csv.tid != 20025)
            {
                return;
            }
            if (WaitActorTaskDic.ContainsKey(actor))
            {
                return;// 这个情况不会出现.只是打死一个没刷新之前又打死了一个,理论上DT过高也是不会出现这种情况,防止一波
            }
            if (GD.TrainFrequencyOption == TrainFrequencyOption.Never)
            {
                WaitActorTaskDic.Add(actor, string.Empty);//确保打死后马上生成的情况下也更换成功 
                return;
            }
            var taskID = this.AddTimeTask(UITrainingSetting.TrainFrequencyOptionDic[GD.TrainFrequencyOption], () =>
             {
                 RebornNew(actor);
                 WaitActorTaskDic.Remove(actor);
             }, false);
            WaitActorTaskDic.Add(actor, taskID);
        }
        /// <summary>
        /// True while RefreshAllPuppet runs, so the removals it causes do not also schedule
        /// respawns in AfterActorDied.
        /// </summary>
        bool OnRefresh;

        /// <summary>
        /// 刷新假人
        /// </summary>
        private void RefreshAllPuppet()
        {
            // Training mode only: removes live tid 20025 actors without animation, releases those
            // still being born, cancels pending respawns, then re-creates each collected actor
            // where it stood.
            if (MapRoomData.MapMode != MapMode.Train)
            {
                return;
            }
            OnRefresh = true;
            var removelst = new List<Actor>();
            foreach (var iter in ActorDic.ToArray())
            {
                var actorobj = iter.Value;
                if (actorobj.Actor.Csv.tid == 20025)
                {
                    removelst.Add(actorobj.Actor);
                    ActorManager.I.RemoveActor(actorobj.Actor, "noani");
                }
            }
            foreach(var it in BorningActors.ToArray())
            {
                if (it.Actor.Csv.tid == 20025)
                {
                    removelst.Add(it.Actor);
                    BorningActors.Remove(it);
                    it.ReleaseActorObj();
                }
            }

            // Dummies waiting to respawn, including those set to Never, are also re-created here.
            foreach (var it in WaitActorTaskDic)
            {
                removelst.Add(it.Key);
                if (!string.IsNullOrEmpty(it.Value))
                {
                    SkillTimeEX.RemovetimeTask(this, it.Value);
                }
            }
            WaitActorTaskDic.Clear();
            foreach (var item in removelst)
            {
                RebornNew(item);
            }
            OnRefresh = false;
        }
        /// <summary>
        /// Creates a new actor from the same csv tid at the old actor's position; the old Actor
        /// object is not reused.
        /// </summary>
        void RebornNew(Actor actor)
        {
            ActorFactory.I.CreateActorAndAdd(actor.Csv.tid, actor.Pos.x, actor.Pos.y);
        }
    }
}
