/*
 * A pooled emitter that turns one shot request into bullets. SetEmitter reads the emitter's CSV
 * row and the skill node into shape, spacing and count fields. Shoot then aims the object, asks
 * the shape's generator for a list of positions and directions for each group, and starts a
 * coroutine that fires the groups with m_delay between them. Fire takes a BulletObj from its pool
 * and initialises it. When firing finishes, the node loses effect or battle effects are cleared,
 * the emitter returns itself to its pool, where OnRelease stops coroutines and deactivates it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using Swift;

namespace Dradavio {
    /// <summary>
    /// Adds no members and behaves exactly as its base.
    /// </summary>
    public class NormalProjectileNodeObj : ProjectileNodeObj {

    }

    /// <summary>
    /// Active from OnGet until OnRelease; Shoot, End and every event handler do nothing while
    /// inactive.
    /// </summary>
    public class ProjectileNodeObj : MonoBehaviour, IPoolItem {
        /// <summary>
        /// 发射器形状
        /// </summary>
        protected EmitterShape m_shape;
        /// <summary>
        /// 发射器类型
        /// </summary>
        protected EmitterType m_type;
        /// <summary>
        /// 发射器大小
        /// </summary>
        protected float m_size;
        /// <summary>
        /// 发射半径
        /// </summary>
        protected float m_radius;
        /// <summary>
        /// 子弹发射间隔
        /// </summary>
        protected float m_delay;
        /// <summary>
        /// 为0时points 的模式，为Equidistant
        /// </summary>
        protected PositionMode m_mode=PositionMode.Random;
        /// <summary>
        /// 为1时表示单次，大于1表示组发射
        /// </summary>
        protected int m_group=1;
        /// <summary>
        /// 剑型的开角
        /// </summary>
        protected float m_intersection;
        /// <summary>
        /// 最大开角
        /// </summary>
        protected float m_maxAngle;
        /// <summary>
        /// 子弹id
        /// </summary>
        public int projectile_default;
        /// <summary>
        /// 子弹数量
        /// </summary>
        protected int projectileCount=1;
        public AutoAttackDirLogic AutoAttackDirLogic;
        public string AttackBuffId;
        /// <summary>
        /// Offset added to every shot position in Shoot before the shape generators run.
        /// </summary>
        public Vector3 ProjectileOrlPos = new Vector3();
        public Actor Atker;

        /// <summary>
        /// Node this emitter was set up for, matched against the lose-effect event.
        /// </summary>
        ProjectileNode ProjectileNode;
        bool BulletFireOver = false;
        /// <summary>
        /// 发射子弹信息
        /// </summary>
        public class FireInfo {
            public Vector3 position;
            public Vector2 direction;
            /// <summary>
            /// 子弹id
            /// </summary>
            public int projectile;
        }

        public bool active;
        /// <summary>
        /// Emitter position at Init; Fire shifts each bullet start by how far the emitter has moved
        /// since then.
        /// </summary>
        Vector3 InitPos;

        private void Awake()
        {
            SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnProjectileNodeLoseEffect += OnProjectileNodeLoseEffect;
        }

        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnProjectileNodeLoseEffect -= OnProjectileNodeLoseEffect;
        }

        void Update()
        {
         
        }
        /// <summary>
        /// Captures InitPos, which Fire uses as its reference position, before reading the
        /// settings.
        /// </summary>
        public void Init(Actor atker, ProjectileNode node)
        {
            InitPos = transform.position;
            SetEmitter(atker, node);
        }

        /// <summary>
        /// StopAllCoroutines first cancels any staggered fire still running from an earlier setup.
        /// </summary>
        public void SetEmitter(Actor atker, ProjectileNode node) {
            StopAllCoroutines();
            Atker = atker;
            ProjectileNode = node;
            CsvEmitter data = CsvManager.Instance.GetCsvEmitter(node.EmitterID);
            m_type = data.type;
            m_shape = data.shape;
            m_mode = data.mode;
            // Only the edge shape divides size by 100; other shapes use it as stored, and Ring
            // treats it as degrees.
            m_size = m_shape == EmitterShape.Edge ? (data.size / 100) : data.size;
            m_radius = data.radius / 100;

            int atker_ExProjectileCount = atker == null ? 0 : atker.ExProjectileCount;
            // Entries 34 and 35 fire one bullet per group, one group per bullet, 0.05 s apart;
            // other entries fire all bullets together in one group. With BulletCount 3 and
            // ExProjectileCount 2, that is 5 groups of 1 versus 1 group of 5. m_delay is only
            // assigned here, so the else branch keeps any earlier value.
            if (node.CsvSkillNode.entry == 34|| node.CsvSkillNode.entry == 35)
            { 
                m_group = node.BulletCount + atker_ExProjectileCount;
                projectileCount = 1;
                m_delay = 0.05f; 
            }
            else
            {
                m_group = 1;
                projectileCount = node.BulletCount + atker_ExProjectileCount;
            }
            
            m_intersection = data.intersection;
            // A zero spacing falls back to 15 degrees and a zero maximum spread to 180.
            if (m_intersection == 0)
                m_intersection = 15;
            m_maxAngle = data.maxangle;
            if (m_maxAngle == 0)
                m_maxAngle = 180;
            AutoAttackDirLogic = node.CsvSkillNode.attacklogic;
            AttackBuffId = data.attack_buffid;
            projectile_default = data.projectile_default;
            ProjectileOrlPos = data.Projectile_orlpos;
        }

        public void OnNormalAttack(Vector3 pos,ProjectileDataWrap wrap)
        {
            Shoot(pos, wrap);
        }

        /// <summary>
        /// Aims the object first, because the generators read transform.right. exBullet stays 0, so
        /// counts come from projectileCount alone.
        /// </summary>
        public void Shoot(Vector3 _pos, ProjectileDataWrap wrap)
        {
            if (!active)
                return;
            Vector3 pos = _pos + ProjectileOrlPos;
            Vector3 dir = GetAttackDir(pos, wrap.IgnoreTargets);
            int exBullet = 0;
            wrap.emitterTrans = transform;
            transform.right = dir;
            List<List<(Vector3 pos, Vector3 dir)>> fireInfo = new List<List<(Vector3 pos, Vector3 dir)>>();
            // Each group calls the generator separately, so random modes give every group its own
            // positions.
            switch (m_shape)
            {
                case EmitterShape.Point:
                    for (int i = 0; i < m_group; i++)
                    {
                        fireInfo.Add(GenPosAndDir_Point(pos, exBullet));
                    }
                    break;
                case EmitterShape.Edge:
                    for (int i = 0; i < m_group; i++)
                    {
                        fireInfo.Add(GenPosAndDir_Edge(pos, exBullet));
                    }
                    break;
                case EmitterShape.Ring:
                    for (int i = 0; i < m_group; i++)
                    {
                        fireInfo.Add(GenPosAndDir_Ring(pos, exBullet));
                    }
                    break;
                case EmitterShape.Circle:
                    for (int i = 0; i < m_group; i++)
                    {
                        fireInfo.Add(AddBulletAtCircle(pos, wrap));
                    }
                    break;
            }

            List<List<FireInfo>> fireInfoList = new List<List<FireInfo>>();
            for (int i = 0; i < m_group; i++)
            {
                List<FireInfo> list = new List<FireInfo>();
                for (int j = 0; j < fireInfo[i].Count; j++)
                {
                    FireInfo item = new FireInfo
                    {
                        position = fireInfo[i][j].pos,
                        direction = fireInfo[i][j].dir,
                        projectile = projectile_default,
                    };
                    list.Add(item);
                }
                fireInfoList.Add(list);
            }

            // In grouped shots, each group's bullets all take the first bullet's direction turned
            // by a random whole angle from -10 to 9 degrees, since the integer Random.Range
            // excludes its maximum; positions are unchanged.
            if (m_group > 1)
            {
                foreach (var light in fireInfoList)
                {
                    if (light.Count == 0) continue;
                    int _ang = UnityEngine.Random.Range(-10, 10);
                    Vector3 _dir = Utils.Rotate(light[0].direction, _ang);
                    foreach (var fire in light)
                    {
                        fire.direction = _dir;
                    }
                }
            }

            BulletFireOver = false;
            StartCoroutine(ReadyToFire(fireInfoList, wrap));
        }

        /// <summary>
        /// 点发射器
        /// </summary>
        private List<(Vector3 pos, Vector3 dir)> GenPosAndDir_Point(Vector3 pos,int exBullet)
        {
            // Bullets fan out m_radius from the centre, alternating sides of the aim: with 5
            // bullets and 15 degree spacing, the angles are 0, -15, 15, -30, 30. Two bullets
            // always use 15 degrees. Above two, if count times spacing exceeds m_maxAngle, the
            // spacing becomes m_maxAngle / (count - 1), so 20 bullets with a maximum of 180 get
            // about 9.47 degrees. A count of 0 returns an empty list.
            Vector3 dir = transform.right.normalized;
            var fireVec = new List<(Vector3 pos, Vector3 dir)>();
            var shootBulletCount = projectileCount + exBullet;
            if (shootBulletCount == 1)
            {
                //添加一枚子弹
                fireVec.Add((pos + dir * m_radius, dir));
                return fireVec;
            }
            //维持剑型的开角，默认15度
            float angleIntersection = 0;
            if (shootBulletCount <= 2)
            {
                angleIntersection = 15f / (shootBulletCount - 1);
            }
            else
            {
                if (shootBulletCount * m_intersection > m_maxAngle)
                {
                    angleIntersection = m_maxAngle / (shootBulletCount - 1);
                }
                else
                {
                    angleIntersection = m_intersection;
                }
            }
            Vector3 offSet = dir;
            for (int i = 0; i < shootBulletCount; i++)
            {
                bool mod = i % 2 == 0; //分正负
                                       //弹夹里装多少弹药就发射多少子弹
                float lightAngle = i == 0 ? 0 : (mod ? 1 : -1) * ((i - 1) / 2 + 1) * angleIntersection;

                Vector3 off = Utils.Rotate(offSet, lightAngle);
                fireVec.Add((pos + off * m_radius, off));
            }
            return fireVec;
        }

        /// <summary>
        /// 棱（线形）
        /// </summary>
        private List<(Vector3 pos, Vector3 dir)> GenPosAndDir_Edge(Vector3 pos,int exBullet)
        {
            // The edge is a segment of length m_size, centred m_radius ahead and lying across the
            // aim, and every bullet keeps the aim direction. Equidistant spaces bullets from end
            // to end, so 3 bullets sit at both ends and the centre; Random places each one
            // uniformly along the segment.
            Vector3 dir = transform.right.normalized;
            var fireVec = new List<(Vector3 pos, Vector3 dir)>();
            Vector3 center = pos + dir * m_radius;//获取棱的中心
            int shootBulletCount = (projectileCount + exBullet);
            if (shootBulletCount == 1)
            {
                //添加一枚子弹
                fireVec.Add((center, dir));
                return fireVec;
            }
            Vector3 off = Utils.Rotate(dir, 90)* m_size / 2;
            Vector3 start = center + off;
            Vector3 end = center - off;
            
            Vector3 unit;//间隔
            switch (m_mode)
            {
                case PositionMode.Equidistant://线性
                    unit = (end - start) / (shootBulletCount - 1);
                    for (int i = 0; i < shootBulletCount; i++)
                    {
                        fireVec.Add((start + unit * i, dir));
                    }
                    break;
                case PositionMode.Random://随机
                    for (int i = 0; i < shootBulletCount; i++)
                    {
                        fireVec.Add((start + (end - start) * UnityEngine.Random.Range(0f, 1f), dir));
                    }
                    break;
            }
            return fireVec;
    }

        /// <summary>
        /// 圆形
        /// </summary>
        private List<(Vector3 pos, Vector3 dir)> GenPosAndDir_Ring(Vector3 pos,int exBullet)
        {
            // Bullets sit m_radius from pos, each aimed outward along its own angle. A full 360
            // spread divides by the count so the first and last bullets don't overlap: 4 bullets
            // give 0, 90, 180 and 270. Otherwise the angles run from +m_size/2 down to -m_size/2,
            // so 3 bullets over 90 give 45, 0 and -45; Random picks each angle within that range.
            Vector3 dir = transform.right.normalized;
            var fireVec = new List<(Vector3 pos, Vector3 dir)>();
            int shootBulletCount = (projectileCount + exBullet);
            if (shootBulletCount == 1)
            {
                fireVec.Add((pos + dir * m_radius,dir));
                return fireVec;
            }
            switch (m_mode)
            {
                case PositionMode.Equidistant://等距
                    float unit = m_size / (m_size == 360 ? shootBulletCount : (shootBulletCount - 1));
                    for (int i = 0; i < shootBulletCount; i++)
                    {
                        if (m_size == 360)
                        {
                            Vector3 off = Utils.Rotate(dir, unit * i);
                            fireVec.Add((pos + off * m_radius,off));
                        }
                        else
                        {
                            float ang=m_size/2-unit *i;
                            Vector3 off = Utils.Rotate(dir,ang);
                            fireVec.Add((pos + off * m_radius,off));
                        }
                    }
                    break;
                case PositionMode.Random://角度随机
                    for (int i = 0; i < shootBulletCount; i++)
                    {
                        var ang = UnityEngine.Random.Range(-m_size /2, m_size/2);
                        Vector3 off = Utils.Rotate(dir, ang);
                        fireVec.Add((pos + off * m_radius,off));
                    }
                    break;

            }
            return fireVec;
        }
        /// <summary>
        ///  添加一定数额的子弹围绕pos排成一圈
        /// </summary>
        public List<(Vector3 pos, Vector3 dir)> AddBulletAtCircle(Vector3 pos, ProjectileDataWrap wrap)
        {
            var fireVec = new List<(Vector3 pos, Vector3 dir)>();
            int bulletCount = projectileCount;
            // Without a current scene, no bullets are made.
            if (MapSceneManager.CurMapScene == null)
            {
                return fireVec;
            }
            ActorObj ao = MapSceneManager.CurMapScene.GetActorObj(Atker);
            
            // The ring radius is the distance from pos to the attacker's scene object, or to
            // wrap.startPos when there is none, raised to at least m_radius and stored in
            // wrap.radius.
            float circle2Pos = 0;
            if (ao != null)
                circle2Pos = Vector3.Distance(pos, ao.transform.position);
            else
                circle2Pos = Vector3.Distance(pos, wrap.startPos);
                
            Vector3 off = pos;
            if (circle2Pos < m_radius)
                circle2Pos = m_radius;

            // Bullets sit every 30 degrees from transform.right but all fly along transform.right,
            // so 4 bullets span 0 to 90 degrees.
            float offDelta = 30;

            wrap.radius = circle2Pos;
            for (int i = 0; i < bulletCount; i++)
            {
                off = pos + circle2Pos * Utils.Rotate(transform.right, offDelta * i);
                fireVec.Add((off, transform.right));
            }

            return fireVec;
        }
        
        /// <summary>
        /// 发射子弹
        /// </summary>
        IEnumerator ReadyToFire(List<List<FireInfo>> impacts, ProjectileDataWrap wrap)
        {
            // Each group gets a new group id and fires within one frame; the coroutine waits
            // m_delay between groups only when it is positive.
            foreach (var points in impacts)
            {
                var groupID = FC.CreateUID();
                for (int i = 0; i < points.Count; i++)
                {
                    Fire(points[i], groupID, wrap);
                }

                if (m_delay > 0)
                    yield return new WaitForSeconds(m_delay);
            }
            // After a one-frame wait, the wrap goes back to its pool and the emitter releases
            // itself, so callers must not use the wrap afterwards. If the emitter is released
            // earlier, OnRelease stops this coroutine and these lines don't run.
            yield return null;
            BulletFireOver = true;
            ObjectPool<ProjectileDataWrap>.I.Release(wrap);
            End();
        }

        /// <summary>
        /// 发射一枚子弹效果
        /// </summary>
        private void Fire(FireInfo info, string groupID, ProjectileDataWrap wrap)
        {
            BulletObj Bullet = null;
            ProjectileAttr attr = null;
            // Only the Projectile type spawns bullets; Default and Beam do nothing here.
            switch (m_type)
            {
                case EmitterType.Projectile:
                    // A missing scene or a reached per-frame cap drops this bullet rather than
                    // delaying it.
                    if (MapSceneManager.CurMapScene == null)
                        return;
                    if (!MapSceneManager.CurMapScene.CanAddBulletByFrameCount(wrap.SkillNode as ProjectileNode))//限制每帧的生成量
                        return;
                    CsvProjectile bullet_data = CsvManager.Instance.GetCsvProjectile(projectile_default);
                    //调出来做一个池队列进场循环利用
                    Bullet = ObjectPool<BulletObj>.I.Get();

                    Bullet.transform.name = "bullet" + Bullet.GetHashCode();
                    Bullet.InitRes(wrap.SkillNode.CsvSkillNode.ani_folder, wrap.SkillNode.GetMutationSuffix());
                    //子弹大小
                    //动画的scale受到父节点的缩放影响，故默认缩放应该是1而不是0
                    var scale = 1 + bullet_data.scale_adjust / 100f;
                    // scale_adjust is a percentage added to 1, so 20 gives 1.2; the z scale is set
                    // to 0.
                    Bullet.transform.localScale = new Vector3(scale, scale, 0);
                    attr = new ProjectileAttr
                    {
                        Start = info.position + (transform.position - InitPos),
                        Dir = info.direction,
                        emitterPos = transform.position
                    };
                    
                    // All bullets fired in one group share groupID here.
                    SingletonObj<BulletsGroupManger>.I.AddBulletGroup(groupID, Bullet);
                    
                    Bullet.Init(Atker, info.projectile, attr, wrap.SkillNode, null, wrap);
                    
                    SingletonObj<EventHub>.I.NotifyOnBulletAdd(Bullet);
                    break;
                case EmitterType.Default:
                case EmitterType.Beam:
                    break;
            }
        }

        /// <summary>
        /// Without a scene the direction is zero; otherwise ignored targets and dead actors are
        /// excluded from targeting.
        /// </summary>
        private Vector3 GetAttackDir(Vector3 pos, List<Actor> igoreTargets)
        {
            if (MapSceneManager.CurMapScene == null)
            {
                return Vector3.zero;
            }
            return MapEx.GetAttackDir(MapSceneManager.CurMapScene.MapRoomData, Atker, pos, AutoAttackDirLogic, AttackBuffId,
                a => igoreTargets.Contains(a) == false && a.IsDead() == false);
        }


        public void OnGet()
        {
            gameObject.SetActive(true);
            active = true;
        }

        void OnProjectileNodeLoseEffect(ProjectileNode obj)
        {
            if (!active || obj != ProjectileNode) return;
            End();
        }

        void OnClearBattleEffect()
        {
            if (!active) return;
            End();
        }

        /// <summary>
        /// The active check keeps repeated End calls from releasing the object to the pool twice,
        /// since OnRelease clears active.
        /// </summary>
        void End()
        {
            if (!active)
                return;
            ObjectPool<ProjectileNodeObj>.I.Release(this);
        }
        /// <summary>
        /// Resets only projectileCount and AttackBuffId; SetEmitter rewrites most other settings.
        /// </summary>
        public void OnRelease()
        {
            StopAllCoroutines();
            projectileCount = 1;
            AttackBuffId = null;
            gameObject.SetActive(false);
            active = false;
        }

        public class Pool : ObjectPool<ProjectileNodeObj>
        {
            /// <summary>
            /// New emitters are parented under MapScene.NotDestoryTran at its origin.
            /// </summary>
            protected override ProjectileNodeObj CreateNewOne()
            {
                var go = new GameObject();
                go.transform.SetParent(MapScene.NotDestoryTran);
                go.transform.localPosition = Vector3.zero;
                return go.AddComponent<ProjectileNodeObj>();
            }
        }
    }
}
