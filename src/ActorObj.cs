/*
 * Binds an Actor's game state to its scene object and keeps the two in step. Awake caches sprite
 * renderers, colliders, the Animator and named anchor transforms, then registers for update ticks
 * and EventHub broadcasts. Each handler checks the active flag and the actor reference or UID, so
 * only the live object for that actor reacts. Movement runs either through a queue of points moved
 * by the Rigidbody2D or through the NavMeshAgent, and each path copies the resulting position back
 * into Actor.Pos. Buff effects and per-body-part organ objects are attached and swapped as events
 * arrive. Instances are pooled: OnGet re-enables an object, SetActor binds it to an actor, and
 * OnRelease clears the per-use state.
 */
using AnimationDradavio;
using DG.Tweening;
using Dradavio;
using Dradavio.AI;
using Dradavio.Geometry;
using Swift;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.AI;

namespace Dradavio
{
    public class ActorObj : MonoBehaviour, IUpdate, IFixedUpdate,IPoolItem
    {
        /// <summary>
        /// Every SpriteRenderer under this object except those named TempLocationHintEnemy. Index 0
        /// is ActorRender and supplies the sprite size, colour and default material, so most sprite
        /// code checks for a non-empty array first.
        /// </summary>
        protected SpriteRenderer[] SRs;
        // Animator的存放实体
        public SpriteRenderer ActorRender { get { return SRs[0]; } }
        protected Animator Animator;
        protected Collider2D Collider;
        protected Collider2D GhostCollider;
        protected Rigidbody2D RB;
        public SpriteRenderer ItemContenRender;
        public SpriteRenderer ItemFrameRender;


        private Material defaultMaterial;

        /// <summary>
        /// Looks up the component on every access and is never cached; the navigation handlers
        /// check navMeshOwner before using it.
        /// </summary>
        public NavMeshAgent NavAgent => GetComponent<NavMeshAgent>();

        public MapScene Map { get; private set; }
        public Actor Actor { get; private set; }

        public bool Pushing { get; internal set; }
        public Dir PushingDir { get; internal set; }

        private Transform trans;

        /// <summary>
        /// Adds the collider's local offset straight onto the world position, and falls back to the
        /// plain position when there is no collider.
        /// </summary>
        public Vector3 ActorCenter => Collider != null ? trans.position + (Vector3)Collider.offset : trans.position;

        // 弹道发射点
        public Transform WeapPointTrans;
        // 人物的特效父节点
        public Transform ActorEffectUpTrans;
        public Transform ActorEffectCenterTrans;
        public Transform ActorEffectDownTrans;
        // 动画状态事件广播
        AnimationDradavio.ActorAnimationStateEventBroadcast ActorAnimationStateEvent;

        public Collider2D GetActorCollider => Collider;
        // Buff特效挂点
        public Rect RectEffect;

        public Vector2 RectangleCenter { get { return Collider != null ? (Vector2)Collider.bounds.center : Vector2.zero; } }
        /// <summary>
        /// Returns the order of the first renderer, which UpDateLayer rewrites on every update.
        /// </summary>
        public int GetActorSortLayer { get { return SRs != null ? SRs[0].sortingOrder : 0; } }
        /// <summary>
        /// Created from the pool in Awake only when a collider exists, sized from the collider's
        /// world bounds at that moment; Rectangle is then re-centred through SyncCenter, which is
        /// why those calls are guarded by Collider != null.
        /// </summary>
        public RectangleBound RectangleBound;
        public Rectangle Rectangle;
        public int TID;
        // 掉落时临时定位标识
        private GameObject TempLocationHint;
        // 轮廓
        private SpriteRenderer OutLineSprite;
        private Color orlColor;
        /// <summary>
        /// Once set, the render sanity check in UpdateMovePath no longer runs for this instance.
        /// </summary>
        private bool HasSenderBug;
        private AnimationStateEventHub.AttackWithAreaAniDelegate AttackWithAreaAniAction;
        private SkillNode DebuffNode;
        
        /// <summary>
        /// 保存所有器官实例
        /// </summary>
        protected List<OrganObj> OrganObjs = new List<OrganObj>();

        /// <summary>
        /// Runs once per pooled instance, before any SetActor call, so everything cached here is
        /// reused across every actor the object later represents.
        /// </summary>
        private void Awake()
        {
            trans = transform;

            SRs = GetComponentsInChildren<SpriteRenderer>();
            #region 去除 temp_location_hint 的精灵渲染
            // Drops renderers named TempLocationHintEnemy so that sorting, material swaps and
            // colour resets never touch them.
            if (SRs != null && SRs.Length != 0)
            {
                List<SpriteRenderer> tempSRs = new List<SpriteRenderer>();
                foreach (var sr in SRs)
                {
                    if (sr.name == "TempLocationHintEnemy")
                        continue;
                    tempSRs.Add(sr);
                }
                SRs = tempSRs.ToArray();
            }
            #endregion

            Animator = GetComponentInChildren<Animator>();
            Collider = GetComponentInChildren<Collider2D>();

            // Stores the unscaled size or radius so that SetCollider2DSizeScale always scales from
            // the prefab value and repeated calls do not compound.
            if (Collider is BoxCollider2D BoxCol)
                orlColliderSize = BoxCol.size;
            else if (Collider is CircleCollider2D CircCol)
                orlColliderRadius = CircCol.radius;

            RB = GetComponent<Rigidbody2D>();

            ActorAnimationStateEvent = GetComponentInChildren<ActorAnimationStateEventBroadcast>();
            if (ActorAnimationStateEvent != null)
            {
                // Reports a battle loss only for a Player. Outside endless mode, or with fewer
                // than 15 finished levels, the first flag is false; an endless run with 20
                // finished levels sends true instead.
                ActorAnimationStateEvent.AddAction(AnimationMotionEvent.NofityShowFailResult, () =>
                 {
                     var player = this.Actor as Player;
                     if (player != null)
                     {
                         if (!player.EndlessMode || player.CurFinishedLevelCount < 15)
                             SingletonObj<EventHub>.I.NotifyBattleResult(false, false);
                         else
                             SingletonObj<EventHub>.I.NotifyBattleResult(true, false);
                     }

                 });
            }


            #region GetChlidTransform
            // Anchors are matched by exact child name. If two children share a name, the later one
            // in the hierarchy order overwrites the earlier one.
            var arr = GetComponentsInChildren<Transform>();
            foreach (Transform child in arr)
            {
                if (child.name == "weaponPoint")
                {
                    WeapPointTrans = child;
                }
                else if (child.name == "buffpup")
                {
                    ActorEffectUpTrans = child;
                }
                else if (child.name == "buffpmid")
                {
                    ActorEffectCenterTrans = child;
                }
                else if (child.name == "buffpbottom")
                {
                    ActorEffectDownTrans = child;
                }
                else if (child.name == "content")
                {
                    ItemContenRender = child.GetComponent<SpriteRenderer>();
                }
                else if (child.name == "frame")
                {
                    ItemFrameRender = child.GetComponent<SpriteRenderer>();
                }
                else if(child.name == "TempLocationHint")
                {
                    TempLocationHint = child.gameObject;
                }
            }

            // Find only looks along a path from this transform, so the outline must sit under it
            // as a child named OutLine.
            var outLineTran = this.transform.Find("OutLine");
            if (outLineTran != null)
            {
                OutLineSprite = outLineTran.GetComponent<SpriteRenderer>();
            }
            #endregion

            // Kept so that OnActorFreeze can put back the original shared material when a freeze
            // ends.
            if (SRs != null && SRs.Length != 0)
            {
                defaultMaterial = SRs[0].sharedMaterial;
            }

            #region Events
            // Every instance receives every broadcast, which is why each handler below filters on
            // its own actor before acting. OnDestroy removes these subscriptions.
            GameDriver.I.RegUpdate(this, true);
            GameDriver.I.RegFixedUpdate(this, true);
            SingletonObj<EventHub>.I.OnAddActorEffect += OnAddActorEffect;
            SingletonObj<EventHub>.I.OnActorFreeze += OnActorFreeze;
            SingletonObj<EventHub>.I.OnRepel += OnRepel;
            SingletonObj<EventHub>.I.OnDieAnimationEnd += ActorDieAnimationEnd;
            SingletonObj<EventHub>.I.OnReBornAnimationEnd += RebornEnd;
            SingletonObj<EventHub>.I.OnActorSkillAnimationEnd += OnActorSkillAnimationEnd;
            SingletonObj<EventHub>.I.EnterPhasedState += EnterPhasedState;
            SingletonObj<EventHub>.I.OnExcuteDamageResult += OnExcuteDamageResult;
            SingletonObj<EventHub>.I.OnActorBornAnimationEnd += OnActorBornAnimationEnd;
            SingletonObj<EventHub>.I.OnRemoveActorBuff += OnRemoveActorBuff;
            SingletonObj<EventHub>.I.OnAddActorBuff += OnAddActorBuff;
            SingletonObj<EventHub>.I.OnSkillBuffOutburst += OnSkillBuffOutburst;
            SingletonObj<EventHub>.I.OnAddOrganEffect += OnAddOrganEffect;
            SingletonObj<EventHub>.I.PlayActorStateAni += PlayActorStateAni;
            SingletonObj<EventHub>.I.OnPlayerGainlootAni += OnPlayerGainlootAni;
            SingletonObj<EventHub>.I.OnAnimationFreeze += OnAnimationFreeze;
            SingletonObj<EventHub>.I.OnRemoveOrganObj += OnRemoveOrganObj;
            SingletonObj<EventHub>.I.OnActorFireSkill += OnActorFireSkill;
            SingletonObj<EventHub>.I.OnNotifyActorAIMove += OnNotifyActorAIMove;
            SingletonObj<EventHub>.I.OnNotifyActorAIKeepMoving += OnNotifyActorAIKeepMoving;
            SingletonObj<EventHub>.I.OnNotifyActorAIEscape += OnNotifyActorAIEscape;
            #endregion

            #region Rectangle
            // The size is taken from world-space bounds, so any scale on the prefab at Awake time
            // is already included.
            if (Collider != null)
            {
                float with = Collider.bounds.size.x;
                float height = Collider.bounds.size.y;
                RectangleBound = ObjectPool<RectangleBound>.I.Get().Init(with, height, Vector2.right, Vector2.up);
                Rectangle = ObjectPool<Rectangle>.I.Get().Init(RectangleBound);
            }
            #endregion Rectangle
        }

        private void OnPlayerGainlootAni(Actor actor)
        {
            if (actor != this.Actor || !this.active)
                return;
            PlayerStateAnimation(AnimationStateName.GainLoot);
        }

        /// <summary>
        /// The Skill animation plays only for actors that carry a SummonEffectNode; any other skill
        /// fire is ignored here.
        /// </summary>
        private void OnActorFireSkill(Actor atker, SkillNode node)
        {
            if (atker != this.Actor || !this.active)
                return;
            if (this.Actor.SummonEffectNode == null)
                return;
            PlayerStateAnimation(AnimationStateName.Skill);
        }

        private void OnRemoveOrganObj(OrganObj obj)
        {
            this.OrganObjs.Remove(obj);
        }

        /// <summary>
        /// Routes the request to the state machine registered under Actor.UID, so it needs SetActor
        /// to have run first. ActorDie treats a null return as no state having been entered.
        /// </summary>
        public EntityState PlayerStateAnimation(string animationstateName, Dictionary<string, object> addFlags = null, float duration = 0)
        {
            return AnimationStatesManager.Ins.SetMachineState(this.Actor.UID, animationstateName, addFlags, duration);
        }

        public void SetMap(MapScene map)
        {
            Map = map;
        }

        /// <summary>
        /// True while the rigidbody is heading for m_Dest. The next queued point is taken only
        /// after this turns false.
        /// </summary>
        public bool IsMoving;

        /// <summary>
        /// 是否允许使用位置计算
        /// </summary>
	    public bool MoveSwitch = true;
        List<Vector2> movePaths = new List<Vector2>();
        /// <summary>
        /// Knockback speed in world units per second; a 3-unit repel therefore takes 3 / 2 = 1.5
        /// seconds.
        /// </summary>
        float RepelSpeed = 2;
        bool isInited = false;

        /// <summary>
        /// Binds this pooled object to an actor. Placement, facing and sort-layer setup happen only
        /// on the first call after a release, because OnRelease resets isInited; layers, the
        /// location hint and the effect rectangle are refreshed on every call.
        /// </summary>
        public void SetActor(Actor a)
        {
            Actor = a;
            TID = a.TID;
            name = $"{a.Csv.debugName} {a.GetHashCode()} {GetHashCode()}";
            if (!isInited)
            {
                isInited = true;
                // The position is not snapped to Actor.Pos while a move leg is in progress, so an
                // actor that is already travelling is not teleported.
                if (!IsMoving)
                {
                    trans.localPosition = a.Pos.ToV3(trans.localPosition.z);
                    if (Collider != null)
                    {
                        Rectangle.SyncCenter(RectangleBound, a.Pos.ToV2());
                    }
                }
                if (a.Type == ActorType.Unit)
                {
                    // Units must have a child named buffpmid, because CenterPoint is read from it
                    // here and on every navigation or player fixed step.
                    Actor.CenterPoint = new Pos(ActorEffectCenterTrans.position.x, ActorEffectCenterTrans.position.y);
                }
                if (a.Type == ActorType.Unit)
                {
                    SetDir(a.Dir);
                }
                InitAdjustSpriteSortLayer();
            }
            if (a.Csv.type == ActorType.Item)
            {
                gameObject.layer = LayerMask.NameToLayer("MapItem");
            }
            if (a.IsTrap)
            {
                gameObject.layer = LayerMask.NameToLayer("Trap");
                foreach (var sr in SRs)
                {
                    sr.sortingLayerName = "actor_trap";
                }
            }
            else if (a.IsSummon)
            {
                if (a.Team == Team.CanHitByPlayerSummoned)
                {
                    gameObject.layer = LayerMask.NameToLayer("Summoned");
                }
                else
                {
                    gameObject.layer = LayerMask.NameToLayer("SummonedNoBullet");
                }
            }

            // Remembers the normal layer so that EnterGhostLayer(false) can restore it. Layer 11
            // is the value EnterGhostLayer assigns while ghosted, so it is never stored.
            if (gameObject.layer != 11)
            {
                layer = gameObject.layer;
            }

            // The drop-position hint stays visible only on Player objects.
            if(a is not Player && TempLocationHint != null)
            {
                TempLocationHint.SetActive(false);
            }
            

            // 精灵操作
            if (SRs == null || SRs.Length == 0)
                return;
            // RectEffect is the buff-effect area in local units, centred on the sprite. Each
            // RectList entry trims pixels from one side: [2] from the left, [1] from the bottom,
            // [3] from the right and [0] from the top. For a 64x64 sprite at 32 pixels per unit
            // with scale 1 and RectList {4,8,2,6}, the rectangle runs from (0.0625,0.25) to
            // (1.8125,1.875), and the shift by (1,1) gives (-0.9375,-0.75) to (0.8125,0.875).
            if (ActorRender.sprite != null)
            {
                float spriteWidth = ActorRender.sprite.rect.width;
                float spriteHeight = ActorRender.sprite.rect.height;
                float pixelsPerUnit = ActorRender.sprite.pixelsPerUnit;
                Vector2 scale = ActorRender.transform.localScale;
                float unitX = 1f / pixelsPerUnit * scale.x;
                float unitY = 1f / pixelsPerUnit * scale.y;
                orlColor = ActorRender.color;
                if (Actor.Csv.RectList.Count == 4)
                {
                    RectEffect = Rect.MinMaxRect(Actor.Csv.RectList[2] * unitX, Actor.Csv.RectList[1] * unitY, (spriteWidth - Actor.Csv.RectList[3]) * unitX, (spriteHeight - Actor.Csv.RectList[0]) * unitY);
                }
                else
                {
                    RectEffect = Rect.MinMaxRect(0, 0, spriteWidth * unitX, spriteHeight * unitY);
                }
                RectEffect.position -= new Vector2(spriteWidth / 2 * unitX, spriteHeight / 2 * unitY);
            }

            // Players get one extra trigger collider that copies the main collider's readable and
            // writable properties through reflection, skipping name, usedByComposite and density.
            // It starts inactive and is shown only while EnterGhostLayer puts the actor in ghost
            // state.
            if (Actor is Player && Collider != null && GhostCollider == null)
            {
                GameObject ghostObj = new GameObject();
                ghostObj.layer = gameObject.layer;
                ghostObj.transform.SetParent(transform);
                ghostObj.transform.localPosition = Vector2.zero;
                ghostObj.name = "ghost_collider";
                Type colliderType = Collider.GetType();
                GhostCollider = ghostObj.AddComponent(colliderType) as Collider2D;
                foreach (PropertyInfo prop in colliderType.GetProperties())
                {
                    if (prop.CanWrite && prop.CanRead && prop.Name != "name" && prop.Name != "usedByComposite" && prop.Name != "density")
                    {
                        prop.SetValue(GhostCollider, prop.GetValue(Collider));
                    }
                }
                GhostCollider.isTrigger = true;
                GhostCollider.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only organ content is drawn. The frame sprite name joins ExternalFrame for effector
        /// nodes, or InternalFrame for all others, with the quality value.
        /// </summary>
        public void SetContent(IActorShowContent showContent)
        {
            if(showContent.contentType == EnumActorContent.Organ)
            {
                CsvSkillNode csvnode = CsvManager.Instance.GetCsvSkillNode(showContent.contentID);
                ItemContenRender.sprite = AssetManager.LoadSkillIcon(csvnode.icon, this.gameObject);
                if(ItemContenRender.sprite == null)
                {
                    Debug.Log("null skill node icon  " + csvnode.icon);
                }
                string style = null;
                if (csvnode.node_big_type == SkillBigNodeType.Effector)
                    style = "ExternalFrame";
                else
                    style = "InternalFrame";
                ItemFrameRender.sprite = AssetManager.LoadSkillNodeIconFrame(style + showContent.quality.ToString(),this.gameObject);
            }
        }

        /// <summary>
        /// Undoes the Awake registrations and returns the pooled RectangleBound.
        /// </summary>
        private void OnDestroy()
        {
            GameDriver.I.RegUpdate(this, false);
            GameDriver.I.RegFixedUpdate(this, false);
            SingletonObj<EventHub>.I.OnNotifyActorAIMove -= OnNotifyActorAIMove;
            SingletonObj<EventHub>.I.OnNotifyActorAIKeepMoving -= OnNotifyActorAIKeepMoving;
            SingletonObj<EventHub>.I.OnNotifyActorAIEscape -= OnNotifyActorAIEscape;
            SingletonObj<EventHub>.I.OnAddActorEffect -= OnAddActorEffect;
            SingletonObj<EventHub>.I.OnActorFreeze -= OnActorFreeze;
            SingletonObj<EventHub>.I.OnRepel -= OnRepel;
            SingletonObj<EventHub>.I.OnDieAnimationEnd -= ActorDieAnimationEnd;
            SingletonObj<EventHub>.I.OnReBornAnimationEnd -= RebornEnd;
            SingletonObj<EventHub>.I.OnActorSkillAnimationEnd -= OnActorSkillAnimationEnd;
            SingletonObj<EventHub>.I.EnterPhasedState -= EnterPhasedState;
            SingletonObj<EventHub>.I.OnExcuteDamageResult -= OnExcuteDamageResult;
            SingletonObj<EventHub>.I.OnActorBornAnimationEnd -= OnActorBornAnimationEnd;
            SingletonObj<EventHub>.I.OnRemoveActorBuff -= OnRemoveActorBuff;

            SingletonObj<EventHub>.I.OnSkillBuffOutburst -= OnSkillBuffOutburst;
            SingletonObj<EventHub>.I.OnAddActorBuff -= OnAddActorBuff;

            if (RectangleBound != null)
            {
                ObjectPool<RectangleBound>.I.Release(RectangleBound);
            }

            SingletonObj<EventHub>.I.OnAddOrganEffect -= OnAddOrganEffect;
            SingletonObj<EventHub>.I.PlayActorStateAni -= PlayActorStateAni;
            SingletonObj<EventHub>.I.OnAnimationFreeze -= OnAnimationFreeze;
            SingletonObj<EventHub>.I.OnPlayerGainlootAni -= OnPlayerGainlootAni;
            SingletonObj<EventHub>.I.OnRemoveOrganObj -= OnRemoveOrganObj;
            SingletonObj<EventHub>.I.OnActorFireSkill -= OnActorFireSkill;
        }

        /// <summary>
        /// Set by OnGet and cleared by OnRelease. Almost every handler returns early while it is
        /// false, so a pooled, hidden object ignores broadcasts meant for its last actor.
        /// </summary>
        public bool active;
        public virtual void OnUpdate(float deltaTime)
        {
            if (!active)
                return;
            UpDateLayer();        
        }

        /// <summary>
        /// Sorts by vertical offset from the player, 100 orders per unit. An actor 2 units above
        /// the player gets 5000 - 200 = 4800 and is drawn behind the player's fixed 5020. One 0.5
        /// below gets 5100 + 50 = 5150 and is drawn in front. With no player present, every actor
        /// gets 5000.
        /// </summary>
        void UpDateLayer()
        {
            var player = Player.GetPlayer();
            bool compareWithPlayerY = player == null || (Actor.Pos.y > player.Pos.y ? true : false);
            float actorLayer = player == null ? 0 : Actor.Pos.y - player.Pos.y;

            foreach (var r in SRs)
            {
                if (compareWithPlayerY)
                    r.sortingOrder = (int)(5000 - actorLayer * 100);
                else
                {
                    if (Actor is Player)
                    {
                        r.sortingOrder = 5020;
                    }
                    else
                    {
                        r.sortingOrder = (int)(5100 - actorLayer * 100);
                    }
                }
            }

            // The frame and content renderers are children of this object, so the loop above has
            // already reset them; the +1 and +2 lift them over the base. For example, a base of
            // 4850 puts the frame at 4851 and the content at 4852.
            if (ItemFrameRender != null)
                ItemFrameRender.sortingOrder = ItemFrameRender.sortingOrder + 1;
            if (ItemContenRender != null)
                ItemContenRender.sortingOrder = ItemContenRender.sortingOrder + 2;
     
        }

        /// <summary>
        /// While the NavMeshAgent is moving the actor, the agent owns the transform and this step
        /// copies its position into Actor.Pos and Rectangle. A non-player Unit that is not
        /// AI-moving is asked for Idle on every fixed step. A Player always syncs Pos and
        /// CenterPoint from the transform. Queued path movement and repel then run after these
        /// syncs.
        /// </summary>
        public virtual void OnFixedUpdate()
        {
            if (!active)
                return;

            #region 通过导航移动
            if (m_AIMoving)
            {
                this.Actor.Pos = new Pos(transform.position.x, trans.position.y);
                if (Collider != null)
                {
                    Rectangle.SyncCenter(RectangleBound, transform.position);
                }
                if (!this.Actor.IsChillState)
                    AnimationStatesManager.Ins.ActorMove(this.Actor.UID, MoveDir, false);

                if(OutLineSprite != null)
                {
                    // The outline is mirrored whenever the last move direction points right.
                    OutLineSprite.flipX = MoveDir.x > 0;
                }

                Actor.CenterPoint = new Pos(ActorEffectCenterTrans.position.x, ActorEffectCenterTrans.position.y);
            }
            else if (this.Actor.Csv.type == ActorType.Unit && !(this.Actor is Player))
            {
                PlayerStateAnimation(AnimationStateName.Idle, duration: -1);
            }

            if (this.Actor is Player)
            {
                this.Actor.Pos = new Pos(transform.position.x, transform.position.y);
                Actor.CenterPoint = new Pos(ActorEffectCenterTrans.position.x, ActorEffectCenterTrans.position.y);

            }
            #endregion

            UpdateMovePath(Time.deltaTime);
            Repel(Time.deltaTime);
        }


        #region Adjust
        /// <summary>
        /// Only TID 9001 changes layer here, choosing top_edge when facing Up and bottom_edge for
        /// any other facing.
        /// </summary>
        public void InitAdjustSpriteSortLayer()
        {
            if (this.Actor.TID == 9001)
            {
                this.SetSortLayer(Actor.Dir == Dir.Up ? "top_edge" : "bottom_edge");
            }
        }

       
        public void SetSortLayer(string layername)
        {
            foreach (var sr in SRs)
            {
                sr.sortingLayerName = layername;
            }
        }
        #endregion

        /// <summary>
        /// The destination is ignored; movement is refused only while the actor is chilled.
        /// </summary>
        bool CanMove(Vector3 dest)
        {
            return !this.Actor.IsChillState;
        }

        // pts 寻主路径剩余点 包括终点，不包括起点和当前位置
        // moving 后续到达每个点触发
        // end 最后点到达触发
        public void Move(List<Vector2> pts, Action<Vector2> moving = null, Action<Vector2> end = null)
        {
            // A null or empty list is ignored and keeps the current queue and callbacks. Otherwise
            // the queue and both callbacks are replaced, while a leg already in progress still
            // finishes toward m_Dest.
            if (pts == null || pts.Count == 0)
                return;
            movePaths.Clear();
            movePaths.AddRange(pts);
            onMoving = moving;
            onMoveEnd = end;
        }

        /// <summary>
        /// Empties the queue at once and asks for Idle. If a leg is in progress, end is chained
        /// onto onMoveEnd; with an empty queue, the next UpdateMovePath step fires MoveEnd, so the
        /// callback runs after at most one more step. Otherwise it runs immediately.
        /// </summary>
        public void StopMove(Action end = null)
        {
            movePaths.Clear();
            PlayerStateAnimation(AnimationStateName.Idle, duration: -1);
            if (end == null)
                return;
            if (IsMoving)
            {
                onMoveEnd += pos =>
                {
                    end?.Invoke();
                };
            }
            else
            {
                end?.Invoke();
            }
        }

        //移动控制
        // isDash 是否冲刺移动
        private Action<Vector2> onMoving;
        private Action<Vector2> onMoveEnd;
        Vector3 m_Dest;
		public bool IsDashing;

        public Vector3 MoveDir;
        /// <summary>
        /// Zero while chilled. Otherwise it is the dash speed, or base × (1 + extra), clamped at
        /// zero. A base of 4 with extra 0.25 gives 5, while extra -1.5 gives -2, which is clamped
        /// to 0.
        /// </summary>
        public float MoveSpeed
        {
            get
            {
                if (this.Actor.IsChillState)
                    return 0;
                return Math.Max(IsDashing ? Actor.SpeedDash : Actor.SpeedBase * (1 + Actor.ExtraSpeedAddScale), 0);
            }
        }
        /// <summary>
        /// 更新移动路径
        /// </summary>
        /// <param name="deltaTime"></param>
        public void UpdateMovePath(float deltaTime)
        {
            // With the switch off, as during a repel, neither the queue nor CurMoveSpeed is
            // updated.
            if (!MoveSwitch)
                return;
            // 移动路径控制，如果当前点到达目标点则进行下一个目标点的移动
            if (!IsMoving && movePaths.Count > 0)
            {
                m_Dest.x = movePaths[0].x;
                m_Dest.y = movePaths[0].y;
                m_Dest.z = 0;
                // If movement is refused, the point stays queued and IsMoving stays false, but the
                // facing and move animation are still updated toward it.
                if (CanMove(m_Dest))
                {
                    movePaths.RemoveAt(0);
                    IsMoving = true;
                    onMoving?.Invoke(m_Dest);
                }

                Vector3 moveDir = m_Dest - trans.position;
                moveDir.z = 0;
                SetMoveDir(moveDir);

                if(!this.Actor.IsChillState)
                    AnimationStatesManager.Ins.ActorMove(this.Actor.UID, moveDir, false);
            }

            if (IsMoving)
            {
                // Each step moves at most MoveSpeed * dt toward m_Dest and stops on the point.
                // Reaching it frees the next queued point to be taken.
                Vector2 rbMoveDest = Vector2.MoveTowards(RB.position, (Vector2)m_Dest, MoveSpeed * deltaTime);

                RB.MovePosition(rbMoveDest);
                if (rbMoveDest == (Vector2)m_Dest)
                    IsMoving = false;

                // MoveEnd runs on any moving step where the queue is already empty, including the
                // step on which the final point was taken; it clears IsMoving and passes the
                // current position to onMoveEnd.
                if (movePaths.Count == 0)
                {
                    MoveEnd();
                }
                if(!this.Actor.IsChillState)
                    AnimationStatesManager.Ins.ActorMove(this.Actor.UID, Vector3.zero, false);
                
                Actor.CurMoveSpeed = MoveSpeed;
                #region Debug

                #region BugReport
                // Runs at most once per instance for a non-ghost actor. It queues a report when
                // there are no sprite renderers or the main sprite is fully transparent, and
                // includes the Animator's current state hash.
                if (!this.Actor.IsGhost && !HasSenderBug)
                {
                    StringBuilder builder = new StringBuilder();
                    bool throwException = false;
                    builder.Append("Error");
                    if (SRs == null)
                    {
                        builder.Append("null actor sprite SRs == null");
                        throwException = true;
                    }
                    else if (SRs.Length == 0)
                    {
                        builder.Append("actor sprite SRs == 0");
                        throwException = true;
                    }
                    else
                    {
                        if (ActorRender.color.a == 0)
                        {
                            builder.Append("color a == 0");
                            builder.Append($"shortNameHash {Animator.GetCurrentAnimatorStateInfo(0).shortNameHash}");
                            throwException = true;
                        }
                    }
                    if (throwException)
                    {
                        var player = this.Actor as Player;
                        if (player != null)
                        {
                            builder.Append($"player {player.CharacterID}");
                        }
                        HasSenderBug = true;
                        BugReporter.Instance.FrameEndToReport(builder.ToString(), string.Empty);
                        return;
                    }
                }
                #endregion BugReport

                #endregion Debug
            }
            else
            {
                Actor.CurMoveSpeed = 0;
            }
        }

        /// <summary>
        /// Teleports the actor without travel. The animation manager receives the offset with its
        /// flag set to true, organs backed by a SummonEffectNode are moved along, and sorting is
        /// refreshed immediately instead of on the next update.
        /// </summary>
        public void SetPos(Vector3 pos)
        {
            Vector3 m_dest = pos - transform.position;
            AnimationStatesManager.Ins.ActorMove(this.Actor.UID, m_dest, true);
            transform.position = pos;
            Actor.Pos = new Pos(pos.x, pos.y);
            OrganObjs.ForEach(o =>
            {
                if (o.SkillNode is SummonEffectNode)
                {
                    o.SetPos(pos);
                }
            });
            UpDateLayer();
        }

        void MoveEnd()
        {
            IsMoving = false;
            onMoveEnd?.Invoke(trans.position);

        }

        /// <summary>
        /// 弹开动作
        /// </summary>
        #region Repel

        bool RepelSwitch;
        /// <summary>
        /// 执行弹开动作
        /// </summary>
        /// <param name="aimPos"></param>
        void OnRepel(Actor actor,Vector3 aimPos)
        {
            // Starts a knockback toward aimPos, which pauses the AI state machine and navigation
            // and turns off path movement until Repel finishes. It needs SetMap to have run,
            // because Map is used here.
            if (!active)
                return;
            if (actor != Actor)
                return;
            RepelTimeCount = 0;
            RepelSwitch = true;
            repelAimPos = aimPos;
            // A zero distance gives a time of 0. The first Repel step then divides dt by 0, Lerp
            // clamps the resulting t to 1, and the repel ends in that single step.
            RepelTime = Vector3.Distance(transform.position, aimPos) / RepelSpeed;
            Dradavio.AI.AIExt.GetAIStateMachine(actor)?.Pause();
            Map.AINavMeshMgr.PauseAINav(this);
            MoveSwitch = false;
        }

        Vector3 repelAimPos;
        float RepelTime;
        float RepelTimeCount;
        //单步执行弹开动作
        void Repel(float dt)
        {
            if (!RepelSwitch)
                return;
            RepelTimeCount += dt;
            // Interpolates from the current position instead of a fixed start, with t = elapsed /
            // RepelTime. Once t reaches 1, the body lands on repelAimPos and the AI, navigation
            // and MoveSwitch are restored.
            Vector2 repelpos = Vector3.Lerp(transform.position, repelAimPos, RepelTimeCount / RepelTime);
            RB.MovePosition(repelpos);
            if (RepelTimeCount >= RepelTime)
            {
                RepelTimeCount = 0;
                RepelSwitch = false;
                Dradavio.AI.AIExt.GetAIStateMachine(this.Actor)?.Resume();
                Map.AINavMeshMgr.ResumeActorNav(this);
                MoveSwitch = true;
            }
        }
        #endregion

        public Dir Dir = Dir.Up;

        private int layer;


        public void SetDir(Dir dir)
        {
            this.Dir = dir;
        }

        /// <summary>
        /// A direction with zero x and y never replaces the stored x and y; for example, (0,0,5)
        /// keeps the previous heading. The stored z is always forced to 0.
        /// </summary>
        public void SetMoveDir(Vector3 dir)
        {
            if (dir == Vector3.zero)
                return;
            if (dir.x == 0 && dir.y == 0)
            {
                MoveDir = new Vector3(MoveDir.x, MoveDir.y, dir.z);
            }
            else
            {
                MoveDir = dir;
            }
            MoveDir = new Vector3(MoveDir.x, MoveDir.y, 0);
        }
       
        public void NormalAttack(Actor actor)
        {
            if (actor != Actor)
                return;
            AnimationStatesManager.Ins.ActorAttack(actor.UID);
            //输出动画
        }
        // 特殊攻击动画暂不定义
        public void OnSpecialAttack(Actor actor)
        {

        }

        // 闪避动作
        public void DodgeRoll(Actor actor)
        {
            if (actor != Actor)
                return;
            PlayerStateAnimation(AnimationStateName.Dodge);
        }

        // 死亡动作
        public void ActorDie(string reason)
        {
            string deadstate = reason == "skill" ? AnimationStateName.Skill : AnimationStateName.Die;
            if (PlayerStateAnimation(deadstate, new Dictionary<string, object>() { { AnimationStateAddFlag.IgnoreFreeze, "" } }) == null)
            {
                if(!(this.Actor is Player) && this.Actor.Csv.type == ActorType.Unit)
                {
                    SingletonObj<EventHub>.I.NotifyOnAddActorEffect(this.Actor, DeathExplosionEffect, true);
                }
                if(!this.Actor.Csv.animationControl)
                    ReleaseActorObj();
            }

            var delay = 0.2f;
            if (this.Actor is Player )
            {
                Map.PlayerDieLight(this, delay);
            }
        }

        /// <summary>
        /// Hands the object back to its pool group. The active check turns any later call into a
        /// no-op once the flag has been cleared.
        /// </summary>
        public void ReleaseActorObj()
        {
            if (!active)
                return;
            GroupObjectPool<ActorObj>.I.Release(this);
        }

        // 动作帧事件广播 角色死亡
        public void ActorDieAnimationEnd(string uid)
        {
            // Releases only when the finished die animation belongs to this actor's UID.
            if (!active)
                return;
            if (uid != Actor.UID)
                return;
            ReleaseActorObj();
        }
        void OnActorSkillAnimationEnd(string token)
        {
            if (!active || token != this.Actor.UID)
                return;
            // A skill animation releases the object only if the actor is already Dead, which
            // matches ActorDie's use of the Skill state for a skill death.
            if (this.Actor.State == ActorState.Dead)
                this.ReleaseActorObj();
        }

        /// <summary>
        /// Hides the actor as a ghost with collisions off while the Born animation plays;
        /// OnActorBornAnimationEnd reverses both steps and marks the actor Alive. EnterGhostLayer
        /// does nothing unless active is set, so this must follow OnGet.
        /// </summary>
        public void Born()
        {
            EnterGhostLayer(true);
            if (Collider != null)
                Collider.enabled = false;
            PlayerStateAnimation(AnimationStateName.Born);
        }

        void OnActorBornAnimationEnd(string uid)
        {
            if (!active)
                return;
            if (uid != Actor.UID)
                return;
            SingletonObj<EventHub>.I.NotifyOnAfterActorBorn(this);
            if (Collider != null)
                Collider.enabled = true;
            EnterGhostLayer(false);
            Actor.State = ActorState.Alive;
            AnimationStatesManager.Ins.SetMachineState(this.Actor.UID, AnimationStateName.Idle, null, -1);
        }

        public void OnRemove(string reason)
        {
            // The reasons win and noani skip any death animation and release straight away; every
            // other reason goes through ActorDie.
            if (reason == "win" || reason == "noani")
            {
                ReleaseActorObj();
                return;
            }
         
            ActorDie(reason);
        }

        /// <summary>
        /// Releases first, then stops the AI and pauses navigation for the actor, which are still
        /// reachable through the retained Actor and Map references.
        /// </summary>
        public void HideActor()
        {
            if (!active)
                return;
            ReleaseActorObj();
            Dradavio.AI.AIExt.StopAI(Actor);
            Map.AINavMeshMgr.PauseActorNav(this);
        }

        /// <summary>
        /// Organ objects are toggled one by one because a summon organ may be parented outside this
        /// object and would not follow SetActive on it.
        /// </summary>
        public void ShowPlayer(bool show)
        {
            gameObject.SetActive(show);
            foreach(var o in this.OrganObjs)
            {
                o.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Uses a duration of 0 rather than the Idle calls' -1; RebornEnd restarts the AI, re-adds
        /// navigation, turns collisions back on and marks the actor Alive.
        /// </summary>
        public void Reborn()
        {
            gameObject.SetActive(true);
            if (Collider != null)
                Collider.enabled = false;
            AnimationStatesManager.Ins.SetMachineState(this.Actor.UID, AnimationStateName.Reborn, null, 0);
        }

        public void RebornEnd(string uid)
        {
            if (!active)
                return;
            if (uid != this.Actor.UID)
                return;
            Dradavio.AI.AIExt.StartAI(this.Actor);
            Map.AINavMeshMgr.AddActorNav(this);
            if (Collider != null)
                Collider.enabled = true;
            SingletonObj<EventHub>.I.NotifyOnAfterReBornAnimationEnd(this);
            Actor.State = ActorState.Alive;
        }

        #region moveNav
        /// <summary>
        /// True while the NavMeshAgent is driving the actor; OnFixedUpdate then syncs Actor.Pos
        /// from the transform instead of running path movement.
        /// </summary>
        bool m_AIMoving = false;


        /// <summary>
        /// Acts only for actors configured for navigation whose agent is on a NavMesh. The agent's
        /// speed is refreshed from MoveSpeed before each new destination, so dash and chill changes
        /// take effect.
        /// </summary>
        private void OnNotifyActorAIMove(Actor a, float x, float y)
        {
            if (!active)
                return;
            if (a != this.Actor) return;
            if (!this.Actor.Csv.navigation)
                return;
            if (NavAgent.navMeshOwner == null)
                return;


            NavAgent.speed = MoveSpeed;
            Vector3 targetPos = new Vector3(x, y, 0);
            NavAgent.SetDestination(targetPos);

            NavMeshHit hit;
            NavAgent.SamplePathPosition(NavAgent.areaMask, 10f, out hit);

            SetMoveDir(targetPos - transform.position);
        }
        
        /// <summary>
        /// Starts or stops agent-driven motion. On stopping, Actor.Pos is fixed to the current
        /// transform position, because OnFixedUpdate no longer syncs it.
        /// </summary>
        private void OnNotifyActorAIKeepMoving(Actor a, bool b)
        {
            if (!active)
                return;
            if (a != this.Actor) return;
            if (!this.Actor.Csv.navigation)
                return;
            if (NavAgent.navMeshOwner == null)
                return;


            m_AIMoving = b;
            NavAgent.isStopped = !b;
            Actor.CurMoveSpeed = b ? MoveSpeed : 0;
            if(!b)
            {
                Actor.Pos = new Pos(transform.position.x, trans.position.y);
            }
            if (b)
            {
                NavAgent.speed = MoveSpeed;
            }
        }

        /// <summary>
        /// Flees from the point (x,y). A ray is cast along the direction away from it; if an
        /// accepted collider is hit, the agent heads to the hit point. Otherwise it heads to the
        /// point EscapeRange beyond the threat along that line. With the threat at (0,0), the actor
        /// at (3,4) and a range of 10, the target is (6,8).
        /// </summary>
        private void OnNotifyActorAIEscape(Actor a, float x, float y)
        {
            if (!active)
                return;
            if (a != this.Actor)
                return;
            if (!this.Actor.Csv.navigation)
                return;
            if (NavAgent.navMeshOwner == null)
                return;

            Vector2 currentPos = new Vector2(transform.position.x, transform.position.y);
            var rayCast = Physics2D.RaycastAll(currentPos, currentPos - new Vector2(x, y));
            foreach (var hit in rayCast)
            {
                if (hit.collider.gameObject == this.gameObject)
                    continue;
                int maskedValue = LayerMask.GetMask(new string[] { "Map" });
                if (hit.collider.gameObject.layer == maskedValue || hit.collider.gameObject.layer == LayerMask.GetMask(new string[] { "Actor" }))
                {
                    NavAgent.SetDestination(new Vector3(hit.point.x, hit.point.y, 0));
                    return;
                }
            }
            var vc = new Vector2(x, y) + (currentPos - new Vector2(x, y)).normalized * this.Actor.EscapeRange;
            NavAgent.SetDestination(vc);
            return;
        }

        #endregion
        /// <summary>
        /// 角色特效
        /// </summary>
        #region ActorEffect

        Dictionary<ActorBuff, ActorEffectCtrl> BuffEffectDics = new Dictionary<ActorBuff, ActorEffectCtrl>();
        /// <summary>
        /// Ends and forgets the effect stored for this buff; buffs that never created an effect are
        /// ignored.
        /// </summary>
        void OnRemoveActorBuff(ActorBuff buff)
        {
            if (buff.Owner != Actor)
                return;

            if (!BuffEffectDics.TryGetValue(buff, out ActorEffectCtrl actorbuffcrtl))
                return;

            BuffEffectDics.Remove(buff);
            actorbuffcrtl.Finsh(true);
        }

        /// <summary>
        /// At most one effect per buff. Buffs on a dead owner, buffs with no effect name, and
        /// effects missing from the effect table are skipped. The table's position value picks the
        /// anchor: 1 is the top anchor, 3 the bottom, and anything else the centre.
        /// </summary>
        void OnAddActorBuff(ActorBuff buff)
        {
            if (!active)
                return;
            if (buff.Owner != Actor || string.IsNullOrEmpty(buff.CsvActorBuff.buff_effect) || Actor.IsDead())
                return;
            if (BuffEffectDics.ContainsKey(buff))
                return;
            if (CsvManager.Instance.GetActorEffect(buff.CsvActorBuff.buff_effect) == null)
                return;

            ActorEffectCtrl actorEffect = null;
            actorEffect = ObjectPool<ActorEffectCtrl>.I.Get();
            actorEffect.ActorBuffCount = 1;
            BuffEffectDics.Add(buff, actorEffect);
            Transform parent = ActorEffectCenterTrans;
            var csvEffect = CsvManager.Instance.GetActorEffect(buff.CsvActorBuff.buff_effect);
            if (csvEffect.position == 1)
            {
                parent = ActorEffectUpTrans;
            }
            else if (csvEffect.position == 3)
            {
                parent = ActorEffectDownTrans;
            }
            if(parent == null)
            {
                Debug.LogError($"null buffeffect parent {this.Actor.TID}  {this.Actor.Csv.name}");
            }
            // Buffs carrying their own position and direction either place the effect randomly,
            // when UnDefine is set, or use the given pos and dir; all other buffs attach without a
            // position.
            if (buff is ISkillWithPosAndDir ps)
            {
                if (ps.UnDefine)
                {
                    actorEffect.InitActorBuffWithRandomPotion(buff, this, string.Empty, parent);
                }
                else
                {
                    actorEffect.InitActorBuffSkill(buff, this, ps.pos, ps.dir, true, string.Empty, parent);
                }
            }
            else
            {
                actorEffect.InitActorbuffWithOutPostion(buff, this, string.Empty, parent);
            }
            SingletonObj<EventHub>.I.NotifyOnAddActorEffect(actorEffect);
        }

        /// <summary>
        /// Sets the chill flag, which also makes MoveSpeed 0 and CanMove false. Every renderer's
        /// shared material is swapped between the freeze material and the material cached in Awake,
        /// and the current animation state is paused, or restarted under the freeze key.
        /// </summary>
        private void OnActorFreeze(Actor actor, bool freeze)
        {
            if (!active)
                return;
            if (actor != Actor)
                return;
            actor.IsChillState = freeze;

            Material aimMat = defaultMaterial;
            if (freeze)
            {
                aimMat = AssetManager.LoadFreezeMaterial(this.gameObject);
            }

            foreach (var r in this.SRs)
            {
                r.sharedMaterial = aimMat;
            }
            if (freeze)
            {
                AnimationStatesManager.Ins.GetCurState(this.Actor.UID).Pause();
            }
            else
            {
                AnimationStatesManager.Ins.GetCurState(this.Actor.UID).Restart("freeze");
            }
        }

        /// <summary>
        /// Tells the stored effect for this buff to play its burst; buffs without an effect are
        /// ignored.
        /// </summary>
        void OnSkillBuffOutburst(ActorBuff buff)
        {
            if (buff.Owner != Actor)
                return;
            if (!active)
                return;
            if (!BuffEffectDics.ContainsKey(buff))
            {
                return;
            }
            BuffEffectDics[buff].OutBurst();
        }

        public const string DeathExplosionEffect = "enemydeathexplosion";
        /// <summary>
        /// Spawns a pooled one-off effect over RectEffect at the centre anchor. It is not tracked
        /// in BuffEffectDics, so nothing here removes it.
        /// </summary>
        void OnAddActorEffect(Actor actor, string name, bool ignoreTimeFreeze)
        {
            if (actor != Actor)
                return;
            ObjectPool<ActorEffectCtrl>.I.Get().InitActorEffectWithOutBuffSkill(name, this.RectEffect, this.ActorEffectCenterTrans, ignoreTimeFreeze);

        }

        void AreaSkillAttackAction(Skill createAreaSkill, Vector2 pos, int groundID)
        {
        }

        #endregion ActorEffect

        #region OrganObj

        /// <summary>
        /// On the first call, while no organs exist, every brain node is applied. After that only
        /// the remould caches are applied: removals before additions, with both caches cleared
        /// afterwards so the same change is not applied twice.
        /// </summary>
        void OnAddOrganEffect(Player p)
        {
            if (!active)
                return;
            if (p != Actor)
                return;
            if (OrganObjs.Count == 0)
            {
                List<SkillNode> nodes = new List<SkillNode>();
                foreach (var b in p.Brains)
                {
                    b.ForeachNodeFromParent(s =>
                     {
                         nodes.Add(s);
                     });
                }
                OnAddOrganEffect(p, nodes);
            }

            OnRemoveOrganEffect(p, p.ReMouldSkillNodeCacheRemove);
            OnAddOrganEffect(p, p.ReMouldSkillNodeCacheAdd);
            p.ReMouldSkillNodeCacheAdd.Clear();
            p.ReMouldSkillNodeCacheRemove.Clear();
        }

        /// <summary>
        /// Nodes are grouped by type, and only the last node of each type in the list is dressed.
        /// For [A(X), B(X), C(Y)] the candidates are B and C. A candidate with a body part and
        /// prefab replaces any organ already on that part. A buff node then rebuilds the organ of
        /// its grandparent effect node, and finally every organ is re-synced and re-layered.
        /// </summary>
        void OnAddOrganEffect(Player p, List<SkillNode> nodes)
        {
            if (p != Actor)
                return;
            if (nodes.Count == 0)
                return;
            Dictionary<EnumNodeType, List<SkillNode>> nodesDic = new Dictionary<EnumNodeType, List<SkillNode>>();
            foreach (var node in nodes)
            {
                if (!nodesDic.ContainsKey(node.NodeType))
                {
                    nodesDic[node.NodeType] = new List<SkillNode>();
                }
                nodesDic[node.NodeType].Add(node);
            }

            foreach (var pairs in nodesDic)
            {
                var node = pairs.Value[pairs.Value.Count - 1];
                var csvOrgan = CsvManager.Instance.GetCsvSkillNodeEffect(node.CsvSkillNode.basic_id);
                if (csvOrgan != null && !string.IsNullOrEmpty(csvOrgan.player_part_name) && !string.IsNullOrEmpty(csvOrgan.prefabs_name))
                {
                    AnimationStatesManager.Ins.ResetCurStateAni(this.Actor.UID);

                    #region 一些新逻辑
                    // 先遍历同部位的器官
                    OrganObj sameOrgan = OrganObjs.FirstOrDefault(o => IsSameOrganPart(o.SkillNode, node));
                    if (sameOrgan != null)
                    {
                        OrganObjs.Remove(sameOrgan);
                        // 移除的器官里包含器官节点
                        sameOrgan.End();
                    }
                    #endregion
                    AddOrgan(node);
                }
            }

            foreach (var node in nodes)
            {
                if (node is BuffEffectNode)
                {
                    SkillNode effectNode;
                    if (node.ParentNode != null)
                    {
                        effectNode = node.ParentNode.ParentNode;
                        if (effectNode != null)
                        {
                            if (effectNode is SkillEffectNode)
                            {
                                OrganObj organ = OrganObjs.FirstOrDefault(o => IsSameOrganPart(o.SkillNode, effectNode));
                                if (organ != null)
                                {
                                    OrganObjs.Remove(organ);
                                    organ.End();
                                    AddOrgan(effectNode);
                                }
                            }
                        }
                    }
                }
            }

            foreach (var o in OrganObjs)
            {
                o.SyncAni(null, false, Vector3.zero, Vector3.zero);
                o.AdjustLayer(null);
            }
        }

        /// <summary>
        /// Two nodes share a part when their effect-table rows name the same player_part_name; a
        /// null node or a missing row counts as different.
        /// </summary>
        bool IsSameOrganPart(SkillNode node1, SkillNode node2)
        {
            if (node1 == null || node2 == null)
                return false;
            var organ1 = CsvManager.Instance.GetCsvSkillNodeEffect(node1.CsvSkillNode.basic_id);
            var organ2 = CsvManager.Instance.GetCsvSkillNodeEffect(node2.CsvSkillNode.basic_id);
            if (organ1 == null)
            {
                Debug.Log($"exist null CsvSkillNodeEffect in basic id = {node1.CsvSkillNode.basic_id} node id = {node1.ID}");
                return false;
            }
            if (organ2 == null)
            {
                Debug.Log($"exist null CsvSkillNodeEffect in basic id = {node2.CsvSkillNode.basic_id} node id = {node2.ID}");
                return false;
            }
            return organ1.player_part_name == organ2.player_part_name;
        }

        /// <summary>
        /// Only nodes with an organ prefab are grouped, and again only the last node of each type
        /// is handled. If that exact node owns an organ, the organ is ended and replaced by a node
        /// picked at random from the same part in the brains, using the player's seeded SRandom;
        /// when none is found, the part is left empty.
        /// </summary>
        void OnRemoveOrganEffect(Player p, List<SkillNode> nodes)
        {
            if (p != Actor)
                return;
            if (nodes.Count == 0)
                return;
            Dictionary<EnumNodeType, List<SkillNode>> nodesDic = new Dictionary<EnumNodeType, List<SkillNode>>();
            foreach (var node in nodes)
            {
                var csvOrgan = CsvManager.Instance.GetCsvSkillNodeEffect(node.CsvSkillNode.basic_id);
                if (csvOrgan != null && !string.IsNullOrEmpty(csvOrgan.prefabs_name))
                {
                    if (!nodesDic.ContainsKey(node.NodeType))
                    {
                        nodesDic[node.NodeType] = new List<SkillNode>();
                    }
                    nodesDic[node.NodeType].Add(node);
                }
            }

            foreach (var pairs in nodesDic)
            {
                var node = pairs.Value[pairs.Value.Count - 1];

                #region 逻辑修改

                // 查看SkillNode挂载的器官是否存在,如果存在则把器官脱掉
                OrganObj organ = OrganObjs.FirstOrDefault(o => o.SkillNode == node);
                if (organ != null || node == DebuffNode)
                {
                    //  从BrainTree中搜索可替代的节点
                    List<SkillNode> sameOrganPartNodes = new List<SkillNode>();
                    foreach (var b in p.Brains)
                    {
                        b.ForeachNodeFromParent(n =>
                        {
                            sameOrganPartNodes.Add(n);
                        }, false, nOrgan =>
                        {
                            return IsSameOrganPart(nOrgan, node);
                        });
                    }
                    var curAscendingNode = sameOrganPartNodes.GetRandomOne(p.SRandom);
                    organ.End();
                    OrganObjs.Remove(organ);
                    // 替换器官
                    if (curAscendingNode != null)
                    {
                        AddOrgan(curAscendingNode);
                    }
                }



                #endregion


            }

            // Effect organs whose buff children changed are rebuilt so that they reflect the new
            // buff set, in the same way as the add path.
            foreach (var node in nodes)
            {
                if (node is BuffEffectNode)
                {
                    SkillNode effectNode;
                    if (node.ParentNode != null)
                    {
                        effectNode = node.ParentNode.ParentNode;
                        if (effectNode != null)
                        {
                            if (effectNode is SkillEffectNode)
                            {
                                OrganObj organ = OrganObjs.FirstOrDefault(o => IsSameOrganPart(o.SkillNode, effectNode));
                                if (organ != null)
                                {
                                    OrganObjs.Remove(organ);
                                    organ.End();
                                    AddOrgan(effectNode);
                                }
                            }
                        }
                    }
                }
            }


            foreach (var o in OrganObjs)
            {
                o.SyncAni(null, false, Vector3.zero, Vector3.zero);
            }
        }

        /// <summary>
        /// Mounts the organ prefab on the first child whose name equals player_part_name. The asset
        /// name is the node's effect suffix when it is non-empty and present in the organ-effect
        /// inventory, and prefabs_name otherwise. Summon organs follow this object but are
        /// re-parented to the persistent root at a random map point within 2 of the actor.
        /// </summary>
        void AddOrgan(SkillNode node)
        {
            var csvOrgan = CsvManager.Instance.GetCsvSkillNodeEffect(node.CsvSkillNode.basic_id);
            if (csvOrgan == null)
            {
                Debug.Log($"null csvorgan id = {node.CsvSkillNode.basic_id}");
                return;
            }
            if (transform == null)
            {
                Debug.Log($"null transform id = {node.CsvSkillNode.basic_id}");
                return;
            }

            var trans = transform.GetComponentsInChildren<Transform>();
            if (trans == null)
            {
                Debug.Log($"null trans id = {node.CsvSkillNode.basic_id}");
                return;
            }
            var parentTran = trans.FirstOrDefault(t => t != null && t.name == csvOrgan.player_part_name);
            if (parentTran == null)
            {
                Debug.Log($"null player_part_name parent name = {csvOrgan.player_part_name},organ id = {csvOrgan.id},node id = {node.CsvSkillNode.id}");
                return;
            }

            // 替换成出生资源
            var prefabs = csvOrgan.prefabs_name;
            var effectSuffix = node.GetOrganEffectSuffix();
            if (string.IsNullOrEmpty(effectSuffix))
            {
                effectSuffix = prefabs;
            }
            else if (CsvManager.Instance.GetCsvOrganEffectInventory(effectSuffix) == null)
            {
                effectSuffix = prefabs;
            }
            if (string.IsNullOrEmpty(effectSuffix))
                return;
            var effectAsset = AssetManager.LoadActor("ActorOrgan/" + effectSuffix, true, parentTran);
            if (effectAsset == null)
            {
                Debug.Log($"can not find organ prefabs {effectSuffix}");
                return;
            }
            OrganObj organObj = effectAsset.GetComponent<OrganObj>();
            if (node is SummonEffectNode)
            {
                organObj.SetFollower(this);
                effectAsset.transform.SetParent(MapScene.NotDestoryTran);
                effectAsset.transform.position = MapEx.GetRandomPosAtMap(this.Map.MapRoomData, this.transform.position, 2, new Swift.SRandom());
            }
            OrganObjs.Add(organObj);
            organObj.Init(Animator, this.Actor, node, csvOrgan);
            organObj.AdjustLayer(null);
        }

        /// <summary>
        /// Mirrors each actor animation state onto all organs. The direction string sets organ
        /// layering, and the mirror flag is true only when the state faces Right.
        /// </summary>
        void PlayActorStateAni(string token, EntityState state)
        {
            if (!active)
                return;
            if (token != this.Actor.UID)
                return;
            string dir = null;
            if (state is IDirection IING)
            {
                dir = IING.Direction;
            }

            bool leftOrRight =  (state is IDirection IDir)&&IDir.Direction == AnimationDirection.Right;
            foreach (var orgObj in OrganObjs)
            {
                if (orgObj == null)
                    continue;
                var o = orgObj;
                o.AdjustLayer(dir);
                o.SyncAni(state.AniName, leftOrRight, Vector3.up, transform.position);
            }
        }

        /// <summary>
        /// Freezes or unfreezes organ animations to match the actor's own animation freeze.
        /// </summary>
        private void OnAnimationFreeze(string uid, bool freeze)
        {
            if (!active || this.Actor.UID != uid)
                return;
            foreach (var o in OrganObjs)
            {
                o.Freeze(freeze);
            }
        }

        #endregion OrganObj

        #region collider
        public static string ActorLayer = "Actor";
        public static string ActorPlayerLayer = "ActorPlayer";
        public static string SummonedLayer = "Summoned";
        public static string GhostLayer = "Ghost";
        public static string TrapLayer = "Trap";

        /// <summary>
        /// Contacts with objects on any layer other than these five are ignored; otherActor is null
        /// when the other object has no ActorObj.
        /// </summary>
        bool IgnoreCollision(Collision2D collision)
        {
            string collisionName = UnityEngine.LayerMask.LayerToName(collision.gameObject.layer);
            if (collisionName != ActorLayer && collisionName != ActorPlayerLayer && collisionName != SummonedLayer && collisionName != GhostLayer && collisionName != TrapLayer)
            {
                return true;
            }

            return false;
        }

        bool IgnoreCollision(Collider2D collider)
        {
            string collisionName = UnityEngine.LayerMask.LayerToName(collider.gameObject.layer);
            if (collisionName != ActorLayer && collisionName != ActorPlayerLayer && collisionName != SummonedLayer && collisionName != GhostLayer && collisionName != TrapLayer)
            {
                return true;
            }

            return false;
        }
        public void OnCollisionEnter2D(Collision2D collision)
        {
            if (IgnoreCollision(collision))
            {
                return;
            }

            Actor otherActor = collision.gameObject.GetComponent<ActorObj>()?.Actor;
            SingletonObj<EventHub>.I.NotifyActorColliderEnter(Actor, otherActor);
        }
        public void OnTriggerEnter2D(Collider2D collider)
        {
            if (IgnoreCollision(collider))
            {
                return;
            }
            Actor otherActor = collider.gameObject.GetComponent<ActorObj>()?.Actor;
            SingletonObj<EventHub>.I.NotifyActorColliderEnter(Actor, otherActor);
        }

        public void OnCollisionExit2D(Collision2D collision)
        {
            if (IgnoreCollision(collision))
            {
                return;
            }
            Actor otherActor = collision.gameObject.GetComponent<ActorObj>()?.Actor;
            SingletonObj<EventHub>.I.NotifyActorColliderExit(Actor, otherActor);
        }
        public void OnTriggerExit2D(Collider2D collider)
        {
            if (IgnoreCollision(collider))
            {
                return;
            }
            Actor otherActor = collider.gameObject.GetComponent<ActorObj>()?.Actor;
            SingletonObj<EventHub>.I.NotifyActorColliderExit(Actor, otherActor);
        }

        private Vector2 orlColliderSize;
        private float orlColliderRadius;
        /// <summary>
        /// Scales the collider from the size or radius stored in Awake. An addscale of 0.5 turns a
        /// 1x2 box into 1.5x3, and 0 restores the original, which is how OnRelease resets it.
        /// </summary>
        public void SetCollider2DSizeScale(float addscale)
        {
            if (Collider == null)
                return;
            if (Collider is BoxCollider2D BoxCol)
                BoxCol.size = new Vector2(orlColliderSize.x * (1 + addscale), orlColliderSize.y * (1 + addscale));
            else if (Collider is CircleCollider2D CircCol)
                CircCol.radius = orlColliderRadius * (1 + addscale);
            else
                Debug.Log($"unknow collider type actor id = {this.Actor.Csv.debugName}");
        }
        #endregion

        /// <summary>
        /// 被伤害执行
        /// </summary>
        /// <param name="r"></param>
        private void OnExcuteDamageResult(DamageCalcResult r)
        {
            if (!active)
                return;
            if (r.Damaged != Actor)
                return;
            if (Actor is Player)
                return;
            string aniName = "change_color";
            Animator.SetTrigger(aniName);
            foreach(var o in this.OrganObjs)
            {
                o.SetAniTrigger(aniName);
            }
        }

        /// <summary>
        /// Toggles ghost state and fires flash on entering or end_effect on leaving, on the actor
        /// and all its organs.
        /// </summary>
        private void EnterPhasedState(Actor actor, bool enter)
        {
            if (!active)
                return;
            if (actor != Actor)
                return;
            EnterGhostLayer(enter);
            string aniName = "end_effect";
            if (enter) 
                aniName = "flash";
            Animator.SetTrigger(aniName);
            foreach (var o in this.OrganObjs)
            {
                o.SetAniTrigger(aniName);
            }
        }

        /// <summary>
        /// Only Units change state. The layer switches between 11 and the layer saved in SetActor,
        /// and the Player's ghost trigger collider is shown only while ghosted.
        /// </summary>
        public void EnterGhostLayer(bool enter)
        {
            if (!active)
                return;
            if (Actor.Type != ActorType.Unit)
            {
                return;
            }
            gameObject.layer = (enter) ? 11 : layer;
            Actor.IsGhost = enter;
            if (GhostCollider != null)
                GhostCollider.gameObject.SetActive(enter);

        }

        /// <summary>
        /// Marks the object live so that its event handlers respond again.
        /// </summary>
        public void OnGet()
        {
            active = true;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Resets the per-use state so the next SetActor starts clean: movement and repel values,
        /// callbacks, isInited and the collider scale. It also removes the animation machine
        /// registered for the actor's UID, ends every organ, and restores the main sprite to white
        /// before announcing the release. The Actor reference itself is kept.
        /// </summary>
        public void OnRelease()
        {
            name = $"released {GetHashCode()}";
            active = false;
            gameObject.SetActive(false);
            DebuffNode = null;
            MoveSwitch = true;
            RepelSwitch = false;
            repelAimPos = Vector3.zero;
            RepelTime = 0;
            RepelTimeCount = 0;
            RepelSpeed = 2;
            IsMoving = false;
            IsDashing = false;
            onMoving = null;
            onMoveEnd = null;
            isInited = false;
            SetCollider2DSizeScale(0);
            movePaths.Clear();
            if (Actor != null)
                Actor.CurMoveSpeed = 0;
            if (transform.GetComponent<AnimationBaseMachine>() != null)
            {
                AnimationStatesManager.Ins.RemoveMachie(this.Actor.UID);
            }

            {
                var ctrl = transform.GetComponent<ActorMagnetEffect>();
                if (ctrl != null)
                {
                    ctrl.OnRelease();
                }
            }
            while (OrganObjs.Count > 0)
            {
                OrganObjs[0].End();
                OrganObjs.RemoveAt(0);
            }
            if (SRs != null && SRs.Length > 0)
            {
                if (ActorRender.sprite != null)
                {
                    ActorRender.color = Color.white;
                }
            }
            SingletonObj<EventHub>.I.NotifyOnAfterAtorDestory(this);

            {
                var controller = transform.GetComponent<PlayerController>();
                if (controller != null)
                {
                    controller.UnRegist();
                }
            }
        }

        /// <summary>
        /// Builds a pool entry by loading the prefab named by the group under the persistent root
        /// and attaching ActorObj. A missing asset yields null.
        /// </summary>
        public class Pool : GroupObjectPool<ActorObj>
        {
            protected override ActorObj CreateNewOne(string groupName)
            {
                var assetObj = AssetManager.LoadActor(groupName, true, MapScene.NotDestoryTran);
                if (assetObj == null)
                    return null;
                assetObj.AddComponent<ActorObj>();
                return assetObj.GetComponent<ActorObj>();
            }
        }
    }
}
