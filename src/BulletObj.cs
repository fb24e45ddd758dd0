/*
 * A pooled 2D bullet that moves every frame by its configured move type (straight, homing, spiral
 * around an emitter, or circling its owner). It reacts to trigger contacts with actors and other
 * colliders by destroying, passing through, chaining, bouncing, reversing, hovering or splitting.
 * Init reads a projectile config row plus an optional data wrap and may pick a homing target;
 * OnUpdate then drives movement and lifetime. Hits are reported through the EventHub before the
 * hit behaviour runs. Chain and Hover re-run Init on the same instance, and scattering takes child
 * bullets from the same pool. End hands the bullet back to the pool, and OnRelease resets
 * per-flight state so the instance can be reused.
 */
using System;
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Instances live in ObjectPool&lt;BulletObj&gt; and are reused, so every handler and update
    /// first checks actived rather than relying on the GameObject being destroyed.
    /// </summary>
    public class BulletObj : ProjectileObj, IUpdate, IPoolItemWithInitialCapacity
    {
        private SpriteRenderer SpriteRenderer;
        private Collider2D Collider2D;
        private int layerMask;
        public string BulletsGroupHashcode;
        /// <summary>
        /// SuffixName and AniFolderName are set by InitRes and select the hit, destroy and death
        /// animations; scattered children are given the same pair, so they share the parent's art.
        /// </summary>
        public string SuffixName;
        public string AniFolderName;
        /// <summary>
        /// Copied from config in Init, but forced to Chain whenever the bullet still has chains
        /// left.
        /// </summary>
        BulletHitType_Unit m_hit_unit;
        BulletHitType_NotUnit m_hit_not_unit;
        private BulletMoveType m_move = BulletMoveType.Linear;

        /// <summary>
        /// Subscriptions are made once per instance lifetime, not per pool Get, so pooled inactive
        /// bullets still receive events and must ignore them through the actived checks.
        /// </summary>
        private void Awake()
        {
            SpriteRenderer = GetComponent<SpriteRenderer>();
            Collider2D = GetComponent<Collider2D>();
            SingletonObj<EventHub>.I.OnActorObjDestory += OnActorObjDestory;
            SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnProjectileNodeLoseEffect += OnProjectileNodeLoseEffect;
            layerMask = Physics2D.GetLayerCollisionMask(gameObject.layer);
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated += SetAlphaEffect;
            // Registers for per-frame updates even while the bullet sits in the pool; OnUpdate
            // returns at once when it is not active.
            UIExt.RegUpdate(this, true);
        }

        /// <summary>
        /// Applies the global effect colour; OnGet also calls it, so a reused bullet picks up the
        /// current colour.
        /// </summary>
        void SetAlphaEffect()
        {
            if (!actived)
            {
                return;
            }
            SpriteRenderer.color = GameData.GetData().EffectColor;

        }

        /// <summary>
        /// Drops the homing target when its object is destroyed, so steering and the snap-to-target
        /// step stop touching a dead GameObject; the bullet keeps flying along its last m_dir.
        /// </summary>
        void OnActorObjDestory(ActorObj obj)
        {
            if (!actived) {
                return;
            }
            if (m_targetobj == obj.gameObject)
            {
                m_targetobj = null;
                m_target = null;
            }
        }

        /// <summary>
        /// Must mirror every subscription made in Awake, or the singleton hub keeps calling a
        /// destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnActorObjDestory -= OnActorObjDestory;
            SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnProjectileNodeLoseEffect -= OnProjectileNodeLoseEffect;
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated -= SetAlphaEffect;
            UIExt.RegUpdate(this, false);
        }

        /// <summary>
        /// No actived check is needed here because End ignores bullets that are already inactive.
        /// </summary>
        private void OnProjectileNodeLoseEffect(ProjectileNode obj)
        {
            if(obj == SkillNode)
            {
                End();
            }
        }

        /// <summary>
        /// Once OnRelease has cleared actived, repeated End calls do nothing, so several paths can
        /// end the bullet in the same frame without releasing it to the pool twice.
        /// </summary>
        public void End()
        {
            if (!actived) {
                return;
            }
            ObjectPool<BulletObj>.I.Release(this);
        }

        void OnClearBattleEffect()
        {
            End();
        }


        private void OnGameFreeze(bool obj)
        {

        }

        /// <summary>
        /// Chained, reflected and re-aimed bullets call this with the elapsed c_duration; the
        /// position is set after the base setup so the bullet starts exactly at attr.Start.
        /// </summary>
        public override void SetStartValue(ProjectileAttr attr ,float _curDuration = 0f)
        {
            base.SetStartValue(attr, _curDuration);
            transform.position = attr.Start;
        }


        /// <summary>
        /// Called on first launch and again by Chain and Hover to relaunch the same instance; those
        /// relaunches pass no wrap, so speed, counts and duration from the first launch carry over.
        /// </summary>
        public void Init(Actor owner, int pid, ProjectileAttr attr, SkillNode skillNode,Predicate<Actor> targetFilter = null, ProjectileDataWrap wrap = null)
        {
            // Without a skill node the bullet is left untouched and is not initialised.
            if(skillNode == null)
            {
                Debug.Log($"null skillnode uid  bullet isActive = {actived}");
                return;
            }
            // Runs first so that the transform is at the start point before the homing search, the
            // initial aim and CalCircleCount read transform.position.
            SetStartValue(attr);
            if(wrap == null)
            {
                // The empty wrap only supplies startPos and ignoreGroupEffectCheck; the speed,
                // count and duration fields are not assigned on this branch.
                wrap = new ProjectileDataWrap();
            }
            else
            {
                node_velocity = wrap.BulletSpeed;
                // Config speed is scaled by the shoot-speed bonus and divided by 100; for example,
                // BulletSpeed 500 with shootSpeedAddScale 0.2 gives 500 × 1.2 / 100 = 6 units per
                // second. node_velocity keeps the raw value for Chain.
                m_velocity = wrap.BulletSpeed * (1 + wrap.shootSpeedAddScale) / 100f;
                m_chain_count = wrap.ChainCount + wrap.exChainCount;
                // Snapshot of the starting chain budget; hit reports derive currentChainTimes as
                // this minus the remaining count.
                ori_chain_count = m_chain_count;
                penetrate_count = wrap.PenetrateCount + wrap.exPenetrateCount;
                IgnoreActors = wrap.IgnoreTargets;
                m_duration = wrap.BulletDuration;
                initial_distance_owner = wrap.radius;
                // Circumference of the owner-centred orbit, used to turn linear speed into degrees
                // per second for circling bullets.
                initial_circle_perimeter = Mathf.PI * 2 * initial_distance_owner;
                // Splits the lifetime into thirds. With a duration of 3, the bullet flies 1,
                // hovers 1, then Hover relaunches it with m_duration still 1 and hovering
                // disabled, so it flies 1 more before Death.
                if(skillNode.CsvSkillNode.entry == 27)
                {
                    timeover_hover = true;
                    hover_time = m_duration / 3;
                    m_duration /= 3;
                }
            }
            start_pos = wrap.startPos;
            m_csv = CsvManager.Instance.GetCsvProjectile(pid);
            m_projectile = ProjectileType.Bullet;
            m_move = m_csv.move;
            // Only straight bullets are turned to face m_dir here; homing bullets are turned each
            // frame in LinerMoveUpdate, and spiral bullets keep a fixed rotation.
            if (m_move == BulletMoveType.Linear)
            {
                transform.right = m_dir;
            }
            m_hit_unit = m_csv.hit_unit;
            // Any positive chain count overrides the configured unit-hit behaviour.
            if(m_chain_count > 0)
            {
                m_hit_unit = BulletHitType_Unit.Chain;
            }
            m_hit_not_unit = m_csv.hit_not_unit;
            m_scattering_id = m_csv.scattering_id;
            m_scattering_count = m_csv.scattering_count;
            m_reflection_count = m_csv.reflection_count;
            this.SkillNode = skillNode;
            m_radius_addspeed = m_csv.radiusaddspeed / 100f;
            ignoreGroupEffectCheck = wrap.ignoreGroupEffectCheck;
            m_owner = owner;
            m_ownerObj = MapSceneManager.CurMapScene.GetActorObj(owner);
            // A previously set emitter is kept; OnRelease zeroes it, so only relaunches through
            // Chain or Hover reuse the old value, and spiral bullets keep orbiting the same point.
            emitterPos = emitterPos != Vector3.zero ? emitterPos : attr.emitterPos;
            start_pos = attr.Start;
            areaeffect_id = m_csv.areaeffect_id;
            guidedtype = (GuideTargetType)m_csv.GuidedType;
            rotate_speed = m_csv.rotation_speed;
            // Needs m_ownerObj and start_pos already assigned, because it measures the start angle
            // around the owner or around start_pos.
            CalCircleCount();
            // Cleared on every launch; Chain sets it back to true after its own Init call.
            Chaining = false;
            if (m_move == BulletMoveType.Guided)
            {
                switch (guidedtype)
                {
                    // Picks the nearest living enemy that the bullet group may still track, that
                    // passes the caller's filter and that the bullet is neither ignoring nor
                    // already overlapping.
                    case GuideTargetType.Nearst:
                        m_target = SingletonObj<ActorManager>.I.GetNearestActor(
                        MapSceneManager.CurMapScene.ID, new Pos(m_start.x, m_start.y), 
                        (a) => {
                            return ActorExt.IsEnemy(m_owner,a) && (!a.IsDead()) && SingletonObj<BulletsGroupManger>.I.CheckCanTrack(this,a, false)
                                && (targetFilter == null || targetFilter(a))
                                && (!IgnoreActors.Contains(a)) && (!OnTriggerActors.Contains(a));
                        }
                        );
                        // Re-checks the chosen actor with the default third argument; a target the
                        // group manager rejects leaves the bullet without a target.
                        if (!SingletonObj<BulletsGroupManger>.I.CheckCanTrack(this, m_target))
                        {
                            m_target = null;
                        }
                        break;
                    // The random pick filters only IgnoreActors; targetFilter and the group
                    // tracking check are not applied on this branch.
                    case GuideTargetType.Random:
                        m_target = ActorExt.GetVisibleRandomEnemyActor(
                            MapSceneManager.CurMapScene.MapRoomData, m_owner, 
                            (a) => { return
                                    !IgnoreActors.Contains(a) ; },
                                Player.GetPlayer().BattleSRandom);
                        break;
                    case GuideTargetType.Player:
                        m_target = Player.GetPlayer();
                        break;
                }
                // With a target the bullet is aimed straight at it from its current position; with
                // none, the direction from SetStartValue stands.
                m_targetobj = m_target == null ? null : MapSceneManager.CurMapScene.GetActorObj(m_target)?.gameObject;
                if (m_targetobj != null)
                    m_dir = (m_targetobj.transform.position - transform.position).normalized;
            }
            // Nudges the bullet slightly forward and sideways so that its offset from emitterPos
            // is not zero; a zero offset would normalise to zero and the spiral step would not
            // move it.
            if(m_move == BulletMoveType.Spiral)
            {
                transform.position += attr.Dir * 0.0001f;
                transform.position += Utils.Rotate(attr.Dir,(isClockWise ? -90 : 90)) * 0.0001f;
            }

        }

        /// <summary>
        /// Stores the bullet's starting angle in degrees around the orbit centre; a bullet 2 units
        /// directly above its owner gives SignedAngle(right, up) = 90.
        /// </summary>
        public void CalCircleCount()
        {
            Vector3 offset = Vector3.up;
            if(m_ownerObj == null)
            {
                offset = transform.position - circle_center;
                circle_center = start_pos;
            }
            else
            {
                offset = transform.position - m_ownerObj.transform.position;
                circle_center = m_ownerObj.transform.position;
            }
            circle_angle_count = Vector2.SignedAngle(Vector2.right, offset);
        }

        /// <summary>
        /// Same speed formula as Init, used to change speed in flight without relaunching.
        /// </summary>
        public void UpdateSpeed(ProjectileDataWrap wrap)
        {
            m_velocity = wrap.BulletSpeed * (1 + wrap.shootSpeedAddScale) / 100f;
        }

        /// <summary>
        /// Per-frame driver: moves the bullet, advances its lifetime, then either ends it or lets
        /// it hover.
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            if (!actived)
            {
                return;
            }
            // A bullet does not move during the frame in which OnGet took it from the pool.
            if(GameDriver.I.FrameCount == BornFrame)
            {
                return;
            }
            m_lastPosition = transform.position;
            // Accumulated from speed rather than measured displacement, so it stops growing while
            // Hover holds the speed at zero.
            FlyDistance += m_velocity * deltaTime;
            if (m_move != BulletMoveType.CircleFollowOwner)
            {
                LinerMoveUpdate(deltaTime);
            }
            else
            {
                CircleMoveUpdate(deltaTime);
            }
            c_duration += deltaTime;
            if(c_duration >= m_duration)
            {
                // While hover-on-timeout is pending, the flag is set again each frame until Hover
                // relaunches the bullet and clears timeover_hover.
                if(timeover_hover == true)
                {
                    enterHover = true;
                }
                else { 
                    Death();
                }
            }
            if (enterHover)
            {
                Hover(deltaTime);
            }
            
        }

        /// <summary>
        /// Goes negative once the bullet is hovering past its flight time.
        /// </summary>
        public float RemainTime()
        {
            return m_duration - c_duration;
        }
        public float GetDurationCount => c_duration;

        /// <summary>
        /// Handles every move type except circling: homing steers and then falls through to the
        /// straight move, while spiral has its own step.
        /// </summary>
        private void LinerMoveUpdate(float deltaTime)
        {

            Vector3 need_move;
            switch (m_move)
            {
                case BulletMoveType.Guided:
                    if (m_target!=null && !m_target.IsDead() && m_targetobj != null)
                    {
                        Vector3 nextvec = m_targetobj.transform.position - transform.position; ;
                        // Within 2 units the bullet aims straight at the target; farther out it
                        // turns 30% of the remaining angle per frame, so a target 90° off turns it
                        // 27° this frame.
                        if (Vector3.Magnitude(m_targetobj.transform.position - transform.position) < 2)
                        {
                            m_dir = nextvec.normalized;
                        }
                        else
                        {
                            float angle = Vector2.SignedAngle(m_dir, nextvec) * 0.3f;
                            m_dir = Utils.Rotate(m_dir, angle).normalized;
                        }
                        transform.right = m_dir;
                    }
                    // Steering only changes m_dir; the actual move is done by the straight-line
                    // case.
                    goto default;
                case BulletMoveType.Spiral:
                    // Tangential motion at m_velocity plus an outward drift of spiral_velocity /
                    // m_velocity; at speed 5 the radius grows by 0.1 / 5 = 0.02 per second, so
                    // faster spirals widen more slowly.
                    Vector2 offset = transform.position - emitterPos;
                    Vector2 vt = Utils.Rotate(offset, (isClockWise ? -90 : 90));
                    m_dir = vt;
                    Vector3 dest = transform.position;
                    dest += (Vector3)vt.normalized*m_velocity*deltaTime;
                    dest += (Vector3)offset.normalized * spiral_velocity / m_velocity * deltaTime;
                    transform.position = dest;
                    // The sprite stays unrotated while spiralling.
                    transform.right = Vector2.right;
                    break;
                case BulletMoveType.Linear:
                default:
                    // rotate_speed is applied in degrees per frame, not scaled by deltaTime, so
                    // the spin rate follows the frame rate.
                    if(rotate_speed != 0)
                    {
                        transform.Rotate(Vector3.forward,rotate_speed);
                    }
                    need_move = m_velocity * m_dir * deltaTime;
                    //检查是不是距离已经小于追踪距离，如果小于，直接到目标位置，防止指数衰变
                    if(m_targetobj != null)
                    {
                        if((m_targetobj.transform.position - transform.position).magnitude <= need_move.magnitude)
                        {
                            transform.position = m_targetobj.transform.position;
                            // The break skips the normal step once the bullet has snapped onto the
                            // target.
                            break;
                        }
                    }
                    transform.position = transform.position + need_move;
                    break;
            }

        }

        /// <summary>
        /// Places the bullet on the orbit at the current angle before updating the centre, so the
        /// bullet trails a moving owner by one frame.
        /// </summary>
        void CircleMoveUpdate(float deltaTime)
        {
            float x = Mathf.Cos((float)circle_angle_count / 180 * Mathf.PI);
            float y = Mathf.Sin((float)circle_angle_count / 180 * Mathf.PI);
            Vector3 new_pos = new Vector3(x, y, 0);
            Vector3 next = initial_distance_owner * new_pos + circle_center;
            transform.position = next;
            if(m_ownerObj != null)
            {
                circle_center = m_ownerObj.transform.position;
            }
            // Converts linear speed into degrees per second: speed 3 on a radius-1 orbit
            // (circumference about 6.283) gives about 171.9 degrees per second.
            float angle_speed = m_velocity / initial_circle_perimeter * 360;
            circle_angle_count = circle_angle_count + (isClockWise ? deltaTime * angle_speed : -deltaTime * angle_speed);
            // Tangent of the orbit, kept in m_dir so that hit reports and reflections have a
            // travel direction.
            m_dir = Utils.Rotate((circle_center - transform.position),(isClockWise ? -90 : 90));
        }


        /// <summary>
        /// The checks run in order: record the overlap, then filter out ignored actors, the owner,
        /// chained-through actors and friendly actors, then play the hit effect and dispatch.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (!actived)
            {
                return;
            }
            var actorObj = collision.gameObject.GetComponent<ActorObj>();
            if (actorObj!= null)
            {
                // The overlap is recorded before the ignore check, so homing searches also skip
                // ignored actors that the bullet is touching.
                OnTriggerActors.Add(actorObj.Actor);
            }
            if(actorObj != null)
            {
                if (IgnoreActors.Contains(actorObj.Actor))
                {
                    return;
                }
            }
            //检查是不是owner，如果是的话
            if (m_ownerObj!= null && collision.gameObject == m_ownerObj.gameObject)
            {
                // A bullet whose config has the Touchplayerdestory key is destroyed on touching a
                // player owner; only the key's presence matters, not its value.
                if (m_ownerObj.Actor is Player && m_csv.TryGetInt(SkillCsvAnyKey.Touchplayerdestory, out int destoryCount))
                {
                    Destroy();
                    return;
                }

                // Otherwise the owner is hit only while chaining and only if it allows chaining
                // onto itself.
                if (!Chaining || !actorObj.Actor.CanChainSelf)
                {
                    return;
                }
            }
            // m_ignore holds actors already chained through, so a chain never strikes the same
            // actor twice; a missing map scene also stops the hit.
            if (MapSceneManager.CurMapScene == null || FC.Contains(m_ignore, a =>  MapSceneManager.CurMapScene.GetActorObj(a)?.gameObject == collision.gameObject ))
            {
                return;
            }
            // A non-enemy that is not the current target is hit only if it is a
            // player-bullet-hittable summon or a chain-self-capable actor during a chain.
            if (actorObj != null && !ActorExt.IsEnemy(m_owner, actorObj.Actor) && m_target != actorObj.Actor) 
            {
                //不是目标，看是不是玩家子弹打到玩家召唤物
                bool canHit = false;
                //如果是玩家发来的子弹，看是不是玩家召唤物
                if (m_owner is Player && actorObj.Actor.Team == Team.CanHitByPlayerSummoned)
                {
                    canHit = true;
                }
                //如果是别人发来的子弹，再判断自己有没有被连
                if (Chaining && actorObj.Actor.CanChainSelf)
                {
                    canHit = true;
                }
                if (!canHit)
                {
                    return;
                }
            }

            // The hit effect plays before any destroy or relaunch, at the bullet's position at the
            // moment of contact.
            Ani_Hit();

            if (actorObj!= null)
            {
                HitActor(actorObj);
            }
            else
            {
                Hit_NotUnit(collision);
            }
        }
        /// <summary>
        /// Keeps OnTriggerActors equal to the actors currently overlapping, which the homing search
        /// reads.
        /// </summary>
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (!actived)
            {
                return;
            }
            var actorObj = collision.gameObject.GetComponent<ActorObj>();
            if (actorObj != null)
            {
                OnTriggerActors.Remove(actorObj.Actor);
            }
        }
        const float spiral_velocity = 0.1f;
        List<Actor> OnTriggerActors = new List<Actor>();
        /// <summary>
        /// At or above this many active bullets, the hit, destroy and death animations are skipped.
        /// </summary>
        const int EffectThreshold = 50;
        /// <summary>
        /// Stops the bullet for hover_time, then relaunches it from its current position in the
        /// opposite direction at the saved speed. Group hit counts are cleared, so it can hit the
        /// same actors on the way back.
        /// </summary>
        void Hover(float dt)
        {
            // The speed is saved only on the first hovering frame, because later frames already
            // see m_velocity set to zero.
            if(before_hover_velocity == 0)
            {
                before_hover_velocity = m_velocity;
            }
            m_velocity = 0;
            hover_count += dt;
            if (hover_count >= hover_time)
            {
                ProjectileAttr new_attr = new ProjectileAttr { Start = transform.position,
                    Dir = -m_dir,
                };
                Init(m_owner, m_csv.tid, new_attr, SkillNode, null);
                m_velocity = before_hover_velocity;
                timeover_hover = false;
                enterHover = false;
                c_duration = 0;
                SingletonObj<BulletsGroupManger>.I.ClearBulletHitCount(this);
            }
        }

        /// <summary>
        /// Reports every unit inside a rectangle sized by the collider and oriented along
        /// transform.right, without the group effect limit that HitActor applies.
        /// </summary>
        void HitCheck()
        {
            var objs = MapEx.GetActorsInRectangle(SingletonObj<MapRoomsManager>.I.CurMapRoomData, transform.position, transform.right, Collider2D.bounds.size.x, Collider2D.bounds.size.y);
            foreach (var actor in objs)
            {
                if (actor.Type == ActorType.Unit)
                {
                    ProjectileHitActorDataWrap data = new ProjectileHitActorDataWrap(this, m_csv, m_owner, actor, transform.position, transform.right, m_chain_count);
                    data.currentChainTimes = ori_chain_count - m_chain_count;//currentTimes
                    data.FlyDistance = FlyDistance;
                    data.FlyTime = c_duration;
                    data.DutrationTime = m_duration;
                    data.SkillNode = SkillNode;
                    SingletonObj<EventHub>.I.NotifyBulletHitActor(data);


                }
            }

        }

        /// <summary>
        /// Circling and spiral bullets bypass the group effect limit in HitActor.
        /// </summary>
        bool IgnoreCheckCanHitByGroupLimit
        {
            get { return m_move == BulletMoveType.CircleFollowOwner || m_move == BulletMoveType.Spiral; }
        }

        /// <summary>
        /// Checks the group effect limit, reports the hit, then runs the unit or wall behaviour.
        /// </summary>
        void HitActor(ActorObj actorObj)
        {
            if(!SingletonObj<BulletsGroupManger>.I.CheckBulletCanEffect(this, actorObj.Actor))
            {
                if (!IgnoreCheckCanHitByGroupLimit)
                {
                    return;
                }
            }
            // The target is captured before the hit behaviour because Chain can relaunch the
            // bullet and choose a new target; only an unchanged target is cleared at the end.
            var actorObjActor = m_target;

            // The reported contact point is the midpoint between the two centres, at the bullet's
            // depth.
            Vector3 m_collision_point = (actorObj.transform.position + transform.position) / 2;
            ProjectileHitActorDataWrap data = new ProjectileHitActorDataWrap(this, m_csv, m_owner, actorObj.Actor,new Vector3(
                m_collision_point.x, m_collision_point.y, transform.position.z)
                , m_dir, m_chain_count);
            data.FlyDistance = FlyDistance;
            data.FlyTime = c_duration;
            data.DutrationTime = m_duration;
            data.currentChainTimes = ori_chain_count - m_chain_count;
            data.SkillNode = SkillNode;
            SingletonObj<EventHub>.I.NotifyBulletHitActor(data);


            if (actorObj.Actor.Type == ActorType.Unit)
            {
                Hit_Unit(actorObj);
            }
            else if (actorObj.Actor.Type == ActorType.Wall){
                Hit_NotUnit(actorObj.GetActorCollider);
            }

            if(m_target == actorObjActor)
            {
                m_target = null;
                m_targetobj = null;
            }
        }

        /// <summary>
        /// The bounce normal is taken from the line between the centres. Chain and Penetrate share
        /// a branch: with penetrate_count 2 and one chain, the first two hits pass through and the
        /// third chains to a nearby actor.
        /// </summary>
        void Hit_Unit(ActorObj actorObj)
        {
            Vector2 normal = Utils.Normal(actorObj.transform.position - transform.position);
            Vector3 new_dir = Vector3.Reflect(m_dir, normal);
            switch (m_hit_unit) {
                case BulletHitType_Unit.Unknown:
                    Destroy();break;
                case BulletHitType_Unit.Destroy:
                    Destroy();break;
                case BulletHitType_Unit.Chain:
                case BulletHitType_Unit.Penetrate:
                    if (CanPenetrate) {
                        Penetrate(new_dir);
                    }
                    else
                    {
                        Chain(actorObj);
                    }
                    break;
                case BulletHitType_Unit.Scattering:
                    Scattering(new_dir);
                    break;
                case BulletHitType_Unit.ChangeDirAndScattering:
                    // Reflect again gives the same value as new_dir, computed above.
                    new_dir = Vector3.Reflect(m_dir, normal);
                    ChangeDirAndScattering(new_dir);
                    break;
                case BulletHitType_Unit.ReverseDir:
                    break;
            };
        }
        /// <summary>
        /// Walls reached through HitActor also arrive here with their actor collider. The hit is
        /// reported first, then the configured non-unit behaviour runs.
        /// </summary>
        void Hit_NotUnit(Collider2D collision)
        {
            GameObject obj_notUnit = collision.gameObject;
            Vector3 m_collision_point = (obj_notUnit.transform.position + transform.position) /2;
            Vector2 normal = Utils.Normal(obj_notUnit.transform.position - transform.position);
            SingletonObj<EventHub>.I.NotifyButtleHitNotActor(collision.gameObject, m_owner, new Vector3(
                m_collision_point.x,m_collision_point.y,transform.position.z)
                ,m_dir);
            Vector3 new_dir = m_dir;
            switch (m_hit_not_unit)
            {
                case BulletHitType_NotUnit.Unknown:
                    Destroy();break;
                case BulletHitType_NotUnit.Destroy:
                    Destroy();break;
                case BulletHitType_NotUnit.Reflection:
                    new_dir = Vector3.Reflect(m_dir, normal);
                    Reflection(new_dir);break;
                case BulletHitType_NotUnit.Scattering:
                    new_dir = Vector3.Reflect(m_dir, normal);
                    Scattering(new_dir);break;
                case BulletHitType_NotUnit.Reverse:
                    new_dir = -new_dir;
                    // Reversing also flips the spiral and orbit direction, not only m_dir.
                    ReverseDir(new_dir);break;
                case BulletHitType_NotUnit.Hover:
                    // Hover starts on the next OnUpdate and lasts hover_time.
                    enterHover = true;
                    break;
                case BulletHitType_NotUnit.ChangeDirAndScattering:
                    new_dir = Vector3.Reflect(m_dir, normal);
                    ChangeDirAndScattering(new_dir);
                    break;
                // Penetrating bullets keep flying unchanged through non-unit colliders.
                case BulletHitType_NotUnit.Penetrate:
                    break;
            };
        }

        /// <summary>
        /// Allows m_reflection_count bounces; with a count of 2, the third wall hit destroys the
        /// bullet without an effect. The elapsed time is passed through so a bounce does not reset
        /// the lifetime.
        /// </summary>
        void Reflection(Vector3 dir)
        {
            if (c_reflection >= m_reflection_count)
            {
                Destroy(false);
                return;
            }
            ++c_reflection;
            ProjectileAttr new_attr = new ProjectileAttr { Start = transform.position, Dir = dir };
            SetStartValue(new_attr, c_duration);
        }

        /// <summary>
        /// A penetrate_count of -1 means unlimited, and such a bullet never reaches Chain.
        /// </summary>
        bool CanPenetrate
        {
            get {  return penetrate_count == -1 || c_penetrate_count < penetrate_count; }
        }
        void Penetrate(Vector3 dir)
        {
            if (c_penetrate_count >= penetrate_count && penetrate_count != -1)
            {
                Destroy(false);
                return;
            }
            ++c_penetrate_count;
        }
        /// <summary>
        /// Spawns m_scattering_count child bullets of the scattering type, each turned by a random
        /// offset between -60 and 60 from dir, then removes this bullet without an effect.
        /// </summary>
        void Scattering(Vector3 dir)
        {
            var oriActor = m_target;
            // Every child joins one fresh group, so BulletsGroupManger can treat them as one
            // volley.
            string _groupReference = FC.CreateUID();
            for (int i = 0; i < m_scattering_count; i++)
            {
                var csv = CsvManager.Instance.GetCsvProjectile(m_csv.scattering_id);
                BulletObj bullet = ObjectPool<BulletObj>.I.Get();
                bullet.InitRes(AniFolderName, SuffixName);
                ProjectileAttr attr = CreateProjectileAttr(transform.position, Utils.Rotate(dir, RandomUtils.Random(-60, 60)));
                // The child is added to the group before its Init, so the group is in place when
                // Init's homing search checks whether the child may track an actor.
                SingletonObj<BulletsGroupManger>.I.AddBulletGroup(_groupReference, bullet);
                // Children skip the owner and the target the parent had when it split.
                bullet.Init(m_owner, m_scattering_id, attr, SkillNode, 
                    (t) =>
                    {
                        return t != m_owner && t != oriActor;
                    });
                SingletonObj<EventHub>.I.NotifyOnBulletAdd(bullet);
            }
            Destroy(false);
        }

        /// <summary>
        /// Carries the current emitterPos, so spiral children orbit the same emitter.
        /// </summary>
        ProjectileAttr CreateProjectileAttr(Vector3 pos, Vector3 dir)
        {
            return new ProjectileAttr { Start = pos, Dir = dir, emitterPos = emitterPos };
        }

        void ReverseDir(Vector3 dir)
        {
            ProjectileAttr new_attr = new ProjectileAttr { Start = transform.position, Dir = dir };
            isClockWise = !isClockWise;
            SetStartValue(new_attr, c_duration);
        }


        /// <summary>
        /// Only the ChangeDirAndScattering charge result does anything; it picks a random direction
        /// around ori_dir using the battle random source.
        /// </summary>
        void ExcuteChargeResult()
        {
            BulletChargeResult result = m_csv.chargeresult;
            switch (result)
            {
                case BulletChargeResult.ChangeDirAndScattering:
                    var _dir = MapEx.GetRandomDir(ori_dir, Player.GetPlayer().BattleSRandom);
                    ChangeDirAndScattering(_dir);
                    break;
            }
        }
        /// <summary>
        /// Like Scattering, but the parent survives and continues along dir with its elapsed time
        /// kept.
        /// </summary>
        void ChangeDirAndScattering(Vector3 dir)
        {
            var oriActor = m_target;

            string _groupReference = FC.CreateUID();
            for (int i = 0; i < m_scattering_count; i++)
            {
                var csv = CsvManager.Instance.GetCsvProjectile(m_csv.scattering_id);
                BulletObj bullet = ObjectPool<BulletObj>.I.Get();
                bullet.InitRes(AniFolderName, SuffixName);
                var radom = Utils.Rotate(dir, RandomUtils.Random(-60, 60));
                ProjectileAttr attr = CreateProjectileAttr(transform.position, radom);
                SingletonObj<BulletsGroupManger>.I.AddBulletGroup(_groupReference, bullet);
                bullet.Init(m_owner, m_scattering_id, attr, SkillNode, 
                    (t) =>
                    {
                        return t != m_owner && t != oriActor;
                    });
                SingletonObj<EventHub>.I.NotifyOnBulletAdd(bullet);
            }
            ProjectileAttr new_attr = new ProjectileAttr { Start = transform.position,
                Dir = dir };

            SetStartValue(new_attr, c_duration);
        }


        /// <summary>
        /// Relaunches the bullet from the hit actor's centre toward the nearest other eligible
        /// actor within m_chain_range, or destroys it when no chains remain or no such actor
        /// exists.
        /// </summary>
        void Chain(ActorObj actorObj)
        {
            if (m_chain_count == 0 || MapSceneManager.CurMapScene == null)
            {
                Destroy(false);
                return;
            }
            else
            {
                int chain_count = m_chain_count;
                ActorObj target = MapSceneManager.CurMapScene.FindNearestActorFromPos(actorObj.transform.position, (a) => {
                    return !m_ignore.Contains(a.Actor) && (ActorExt.IsEnemy(m_owner, a.Actor)|| (a.Actor == m_owner && a.Actor.CanChainSelf))
                    && a != actorObj && Vector3.Distance(a.transform.position, actorObj.transform.position) <= m_chain_range;
                });
                if (target != null)
                {
                    ProjectileAttr attr = new ProjectileAttr() { Start = actorObj.ActorCenter, Dir = target.ActorCenter - actorObj.ActorCenter };
                    // The hit actor is added to m_ignore before Init, so the new filter and later
                    // trigger checks both exclude it.
                    m_ignore.Add(actorObj.Actor);
                    Init(m_owner, m_csv.tid, attr, SkillNode, (a) => !m_ignore.Contains(a), null);
                    // Decremented after Init, so Init still sees a positive count and keeps the
                    // Chain behaviour; with one chain, the relaunch happens and the next unit hit
                    // finds 0 and destroys the bullet.
                    m_chain_count = chain_count - 1;
                    // Chained flights move at twice the raw node speed, ignoring the shoot-speed
                    // bonus; a node speed of 500 gives 10.
                    m_velocity = (float)node_velocity / 100 * 2;
                    // Set after Init because Init resets it to false.
                    Chaining = true;
                }
                else
                {
                    Destroy(false);
                }
            }

        }


        /// <summary>
        /// Ends the bullet; the destroy animation plays only when requested and while fewer than
        /// EffectThreshold bullets are active.
        /// </summary>
        void Destroy(bool withEffect = true)
        {
            if (withEffect && ObjectPool<BulletObj>.I.countActive < EffectThreshold)
            {
                Ani_Destroy();
            }
            End();
        }

        /// <summary>
        /// The lifetime-expiry path, which plays the death animation instead of the destroy one.
        /// </summary>
        public void Death()
        {
            if (ObjectPool<BulletObj>.I.countActive < EffectThreshold)
            {
                Ani_Death();
            }
            End();
        }

        void ChargeFire()
        {
            ExcuteChargeResult();
            SingletonObj<EventHub>.I.NotifyOnBulletChargeOver(m_csv.tid, transform.position, m_dir);
        }

        void Ani_Born()
        {
        }
        /// <summary>
        /// Applies the same effect cap as Destroy and Death before loading the hit animation.
        /// </summary>
        void Ani_Hit()
        {
            if (ObjectPool<BulletObj>.I.countActive < EffectThreshold)
            {
                var ani = AssetManager.LoadBulletHitAni(AniFolderName, SuffixName);
                if (ani != null)
                {
                    PlayEffectAni(ani);
                }
            }
        }

        void Ani_Destroy()
        {
            var ani = AssetManager.LoadBulletDestroyAni(AniFolderName, SuffixName);
            if (ani != null)
            {
                PlayEffectAni(ani);
            }
        }
        void Ani_Death()
        {
            var ani = AssetManager.LoadBulletDeathAni(AniFolderName, SuffixName);
            if (ani != null)
            {
                PlayEffectAni(ani);
            }
        }

        /// <summary>
        /// Takes a pooled animation player and places it at the bullet's position and facing.
        /// </summary>
        void PlayEffectAni(AnimatorOverrideController ani)
        {
            BulletAniEffectControl control = ObjectPool<BulletAniEffectControl>.I.Get();
            control.transform.position = transform.position;
            control.transform.right = transform.right;
            control.Init(ani);
        }

        /// <summary>
        /// The sprite loads asynchronously; when it arrives, a circle collider's radius is set from
        /// the bullet-effect config size divided by 100, so size 25 gives 0.25. Until then the
        /// previous radius stays.
        /// </summary>
        public void InitRes(string aniFolderName, string suffix)
        {
            SuffixName = suffix;
            AniFolderName = aniFolderName;
            AssetManager.LoadBulletIconAsync(aniFolderName, suffix, gameObject, (s) => {
                SpriteRenderer.sprite = s;
                var effectCsv = CsvManager.Instance.GetCsvBulletEffect(s.name);
                if(Collider2D is CircleCollider2D circleCollider)
                {
                    circleCollider.radius = effectCsv.size / 100f;
                }
            });
        }

        /// <summary>
        /// True from OnGet to OnRelease; every event handler and OnUpdate check it first.
        /// </summary>
        public bool actived;
        public void OnGet()
        {
            actived = true;
            gameObject.SetActive(true);
            SetAlphaEffect();
            // Recording the spawn frame makes OnUpdate skip movement for the rest of that frame.
            BornFrame = GameDriver.I.FrameCount;
        }

        /// <summary>
        /// The bullet is deactivated before the release and group-removal notifications run, so
        /// handlers triggered by them see it as inactive; ignore and overlap lists are emptied for
        /// the next use.
        /// </summary>
        public void OnRelease()
        {
            actived = false;
            m_ignore.Clear();
            emitterPos = Vector3.zero;
            gameObject.SetActive(false);
            SingletonObj<EventHub>.I.NotifyOnBulletReleased(this);
            SingletonObj<BulletsGroupManger>.I.RemoveBullet(this);
            ClearData();
            OnTriggerActors.Clear();
        }

        /// <summary>
        /// Pre-created pool instances start hidden until OnGet activates them.
        /// </summary>
        public void OnInitialCreate()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Pre-fills 500 bullets from the "bullet" asset, parented under a transform kept across
        /// scene changes.
        /// </summary>
        public class Pool : ObjectPool<BulletObj>
        {
            protected override bool initialStack => true;
            protected override int initialCapacity => 500;
            protected override BulletObj CreateNewOne()
            {
                return AssetManager.LoadPoolItem<BulletObj>("bullet",true,MapScene.NotDestoryTran);
            }
        }
    }
    /// <summary>
    /// Launch parameters: start point, direction, and the emitter that spiral bullets orbit.
    /// </summary>
    public class ProjectileAttr {
        public Vector3 Start;
        public Vector3 Dir;
        public Vector3 emitterPos;
        public List<Actor> Ignores = new List<Actor>();
    }
    /// <summary>
    /// Payload passed to NotifyBulletHitActor. remainChainTimes is the chain count left at the hit;
    /// currentChainTimes is how many chains were used, so 3 at launch with 1 left gives 2.
    /// </summary>
    public class ProjectileHitActorDataWrap
    {
        public SkillNode SkillNode;
        public BulletObj bulletObj;
        public CsvProjectile m_csv;
        public Actor owner;
        public Actor target;
        public Vector3 pos;
        public Vector3 dir;
        public int remainChainTimes;
        public int currentChainTimes;
        public float FlyDistance;
        public float DutrationTime;
        public float FlyTime;

        private ProjectileHitActorDataWrap() { }
        public ProjectileHitActorDataWrap(BulletObj bullet, CsvProjectile _m_csv, Actor _owner, Actor _target, Vector3 _pos, Vector3 _dir, int _remainChainTimes)
        {
            bulletObj = bullet;
            m_csv = _m_csv;
            owner = _owner;
            target = _target;
            pos = _pos;
            dir = _dir;
            remainChainTimes = _remainChainTimes;
        }

    }
}
