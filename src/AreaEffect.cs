/*
 * Runs a pooled area effect made of three parts: a ground animation scaled to the skill's radius,
 * unit sprites scattered inside it, and periodic hit checks that report the actors in the area to
 * the EventHub. Init sets the duration, sorting layer and size, generates the unit positions,
 * schedules unit births and starts the effect. OnUpdate follows the skill's transform, runs hit
 * checks every interval and stops the effect once the duration passes. Stopping leads to
 * EndEffect, which waits until the ground has ended and every unit has come back through UnitEnd,
 * then releases this object and removes the skill. The state machine behaviours at the top connect
 * animator state exits to AreaEffect and AreaUnitEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AnimationDradavio;
using Swift;
using UnityEngine;
using static AnimationDradavio.AnimationTools;
using static AnimatorStateBehaviour;
using Random = UnityEngine.Random;

namespace Dradavio
{
    /// <summary>
    /// Only forwards to the base class, so leaving the born state triggers nothing here.
    /// </summary>
    public class AreaGroundEffectBornStateBehaviour : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo,
            int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }
    public class AreaGroundEffectDeathStateBehaviour : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo,
            int layerIndex)
        {
            // When the ground death state finishes, control passes to the parent AreaEffect's
            // EndEffect, which starts waiting for the units to finish.
            animator.transform.GetComponentInParent<AreaEffect>().EndEffect();
        }
    }

    public class AreaUnitEffectDeathStateBehaviour : StateMachineBehaviour
    {
        private AreaUnitEffect unit;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo,
            int layerIndex)
        {
            // The unit is cached on entry so that the exit handler calls DeathEnd on the same
            // unit.
            unit = animator.transform.GetComponent<AreaUnitEffect>();
            unit.DeathEnter();
        }
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo,
            int layerIndex)
        {
            unit.DeathEnd();
        }
    }
    public class AreaEffect : MonoBehaviour, IUpdate, IPoolItem
    {
        /// <summary>
        /// Selects how unit positions are generated: Poisson disk sampling, or concentric rings.
        /// </summary>
        public AreaEffectSampleMode Mode = AreaEffectSampleMode.PoissonDiskSample;
        /// <summary>
        /// Prefab group names for the unit effects; one is picked at random for each position, and
        /// an empty array disables units.
        /// </summary>
        public string[] UnitsEffects = { };
        [Header("同心圆分布的径向密度")] public float Thickness_D = 0.3f;
        [Header("分布密度")] public float Thickness_C = 0.3f;
        [Header("同心圆分布的随机偏移大小")] public float Chaos = 0.2f;
        [Header("出生时间差值")] public float BornTime = 0.5f;
        [SerializeField] private Transform UnitEffectTrans;
        [SerializeField] private Transform GroundEffectTrans;
        /// <summary>
        /// The ground sprite is at scale 1 when the radius equals this value; scale is radius / 4,
        /// so radius 2 gives 0.5.
        /// </summary>
        const float MaxSize = 4f; // 对应战场内的2.5f
        private CircleCollider2D Collider2D;
        private Animator GroundAnimator;
        int layer = 0;

        public int SortingLayer
        {
            get => layer;
            set
            {
                foreach (var sr in SRs)
                {
                    sr.sortingOrder = value;
                    layer = value;
                }
            }
        }
        private AnimationClip[] clips;
        /// <summary>
        /// Set after the final release so that a later StopEffect does nothing; OnGet clears it.
        /// </summary>
        private bool EffectEnd = false;
        /// <summary>
        /// Time since start, or since the last time reset; it is compared with m_duration.
        /// </summary>
        float elapsed = 0;
        /// <summary>
        /// Time since the last hit check; it is set back to 0 whenever a check fires.
        /// </summary>
        private float intervalCount;
        private float m_duration = 0;
        private float m_radius = 0;
        /// <summary>
        /// The squared radius is cached so the circle hit test compares squared distances without a
        /// square root.
        /// </summary>
        private float m_radius_square;

        private float m_width = 1f;
        private float interval = 0.25f;
        /// <summary>
        /// True while periodic hit checks and timing run.
        /// </summary>
        private bool m_effect;
        /// <summary>
        /// Set once stopping begins; StartEffect is then ignored until OnRelease clears it.
        /// </summary>
        private bool m_destroy;
        /// <summary>
        /// True once the ground part has ended. After that, returning units are released instead of
        /// moved back to their slots, and the release coroutine waits on this flag.
        /// </summary>
        private bool m_ground_death;
        /// <summary>
        /// True when a nonzero duration was given; finished units are then moved back to their slot
        /// instead of being released.
        /// </summary>
        bool idleLoop;
        bool timeEnd;
        public bool hasBornAni = false;
        public List<AreaUnitEffect> AreaUnitEffects = new List<AreaUnitEffect>();
        /// <summary>
        /// Local positions of unit slots; a unit's PosIndex indexes into this list.
        /// </summary>
        List<Vector2> UnitPositions = new List<Vector2>();

        private void Awake()
        {
            GroundAnimator = GroundEffectTrans.GetComponent<Animator>();
            SRs = GetComponentsInChildren<SpriteRenderer>();
            clips = GroundAnimator.runtimeAnimatorController.animationClips;
            // Subscriptions and the update registration last for the object's whole life across
            // pool cycles; the active flag decides whether the handlers act.
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnTimeResetAreaSkill += OnTimeResetAreaSkill;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated += SetAlphaUpdated;
            UIExt.RegUpdate(this);
            hashcode = this.GetHashCode();

        }

        private void OnDestroy()
        {
            UIExt.RegUpdate(this, false);
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnTimeResetAreaSkill -= OnTimeResetAreaSkill;
            SingletonObj<EventHub>.I.OnEffectAlphaUpdated -= SetAlphaUpdated;
        }

        private void OnGameFreeze(bool obj)
        {
            if (!active)
            {
                return;
            }
            // A freeze stops the ground and every unit animator, which also holds back the state
            // exits that drive cleanup.
            GroundAnimator.speed = obj ? 0 : 1;
            foreach (var effect in AreaUnitEffects)
            {
                if(effect.Animator == null)
                    continue;
                effect.Animator.speed = obj ? 0 : 1;
            }
        }
        public bool active = false;
        protected SpriteRenderer[] SRs;
        public AreaSkill areaSkill;
        public void OnUpdate(float deltaTime)
        {
            if (!active)
            {
                return;
            }

            if (areaSkill != null && areaSkill.FollowTrans != null)
            {
                transform.position = areaSkill.FollowTrans.position;
            }

            // Following the skill's transform continues after stopping; only timing and hits end
            // with m_effect.
            if (!m_effect)
                return;
            elapsed += deltaTime;
            intervalCount += deltaTime;
            // StopEffect clears m_effect, so this branch runs once and later frames return early
            // above.
            if (elapsed > m_duration)
            {
                timeEnd = true;
                StopEffect();
            }
            else
            {
                // A zero interval disables periodic hits. With interval 0.25 at 60 fps a check
                // fires about every 15th frame, and resetting the counter to 0 drops any leftover
                // time.
                if (intervalCount >= interval && interval != 0)
                {
                    intervalCount = 0;
                    TriggerAreaEffectFunc();
                    // TriggerAreaEffectFunc may have regenerated UnitPositions with a larger
                    // radius. Slots beyond the current unit count are then filled, but only after
                    // elapsed passes BornTime, when the staggered births from StartBorn have had
                    // time to run, and only while fewer than 200 units are active across the pool.
                    if (UnitPositions.Count > AreaUnitEffects.Count
                        && UnitsEffects.Length > 0 && elapsed > BornTime)
                    {
                        //生成地效
                        for (int i = AreaUnitEffects.Count; i < UnitPositions.Count 
                            && GroupObjectPool<AreaUnitEffect>.I.countActive< 200 ; i++)
                        {
                            PlayUnitBornEffect(i);
                        }
                    }
                }
            }
        }
        public int hashcode;

        public void Init(AreaSkill skill)
        {
            // Both densities are overwritten with 0.5 before positions are generated, so inspector
            // values do not apply to skill-driven effects.
            Thickness_D = 0.5f;
            Thickness_C = 0.5f;
            areaSkill = skill;
            this.interval = skill.Interval;

            // The interval is set before this call because the second Init starts the effect and
            // runs the first hit check.
            Init(skill.DurationTime, skill.GetRange);
        }
        private string layerName;
        public void Init(float _duration, float radius)
        {
            m_duration = _duration;
            // A zero duration means play once. The duration becomes the length of the first ground
            // clip whose name contains idle, and units are not recycled. If no such clip exists
            // the duration stays 0, and the first update with a positive delta stops the effect.
            // This path requires the ground controller to be an AnimatorOverrideController.
            if (m_duration == 0)
            {
                foreach (var animationClip in ((AnimatorOverrideController)GroundAnimator.runtimeAnimatorController).animationClips)
                {
                    if (animationClip.name.Contains("idle"))
                    {
                        m_duration = animationClip.length;
                        break;
                    }
                }
                idleLoop = false;
            }
            else
            {
                idleLoop = true;
            }

            if (areaSkill != null)
            {
                // Gain buffs, other skill effects and skill-less auras each use their own sorting
                // layer name.
                if (areaSkill.ReleaseNode is BuffEffectNode buffEffect
                    && buffEffect.CsvSkillNode.buff_type == EnumBuffType.Gain)
                {
                    layerName = "area_ground_normal_buff";
                }
                else
                {
                    layerName = "area_ground_normal";
                }
            }
            else
            {
                layerName = "area_ground_aura";
            }
            ChaneSpriteLayer(layerName);
            // The order matters: SetSize builds UnitPositions, StartBorn then schedules a birth
            // for each slot, and StartEffect runs the first hit check immediately.
            SetSize(radius);
            
            StartBorn();
            // Without a born animation the ground goes straight to idle.
            if (!hasBornAni)
                GroundAnimator.Play("idle");
            StartEffect();
        }


        public void UpdateAreaskill(AreaSkill skill)
        {
            SetSize(skill.GetRange);
            interval = skill.Interval;
        }

        private void SetSize(float v)
        {
            // Positions are regenerated only when the radius changes, so repeated UpdateAreaskill
            // calls with the same range keep the existing slots.
            if (m_radius != v)
            {
                m_radius = v;
                UnitPositions = GenerateUnitPositions(); 
            }
            m_radius = v;
            m_radius_square = v * v;

            // A circle, or no skill at all, scales only the ground child. Other shapes scale the
            // whole object and rotate it to the skill direction; OnRelease restores the scale
            // saved in OnGet.
            switch (areaSkill?.AreaShape)
            {
                case AreaShape.Circle:
                case null:
                    float arg = m_radius / MaxSize;
                    GroundEffectTrans.localScale = new Vector3(arg, arg, 1);
                    break;
                default:
                    float rectArg = m_radius / MaxSize;
                    transform.localScale = new Vector3(rectArg, rectArg, 1);
                    transform.right = areaSkill.Dir;
                    break;
            }
        }

        // 生成群效位置
        // 生成的位置和群效物体本身大小相关
        List<Vector2> GenerateUnitPositions() 
        {
            // Any exception from the sampler is reported and produces no units, and Init carries
            // on.
            var positions = new List<Vector2>();
            switch (Mode)
            {
                case AreaEffectSampleMode.PoissonDiskSample:
                    List<Vector2> poissonDiskSamplePositions;
                    try
                    {
                        // The sampler receives the spacing 1 / Thickness_D and the diameter. For r
                        // = 2 and Thickness_D = 0.5 that is spacing 2 and size 4.
                        poissonDiskSamplePositions = PoissonDiskSampleUtils.Generate(1 / Thickness_D, m_radius * 2);
                    }
                    catch (Exception e)
                    {
                        poissonDiskSamplePositions = new List<Vector2>();
                        BugReporter.Instance.FrameEndToReport($"{areaSkill}\n{e.Message}",
                            e.StackTrace);
                    }

                    foreach (var diskSamplePos in poissonDiskSamplePositions)
                    {
                        // Each sample is shifted by -(r, r) and kept only if it lies within r of
                        // the origin.
                        var pos = diskSamplePos - new Vector2(m_radius, m_radius);
                        if(Vector2.Distance(pos, Vector2.zero) > m_radius)
                            continue;
                        positions.Add(pos);
                    }

                    break;
                case AreaEffectSampleMode.CircleSample:
                    positions = GenPositions_CircleSample();
                    break;
            }

            return positions;
        }

        List<Vector2> GenPositions_CircleSample()
        {
            // There are floor(r * Thickness_D) rings plus the centre, and ring i has radius i /
            // Thickness_D. For r = 2 and Thickness_D = 0.5 that gives num = 1, with rings at
            // radius 0 and 2.
            var positions = new List<Vector2>();
            // 生成圆内位置
            int num = Mathf.FloorToInt(m_radius * Thickness_D);
            // 生成同心圆
            List<float> rs = new List<float>();
            for (int i = 0; i <= num; i++)
            {
                rs.Add(i / Thickness_D);
            }
            foreach (float r in rs)
            {
                if (r == 0)
                {
                    positions.Add(Vector3.zero);
                }
                else
                {
                    // 同心圆每个都有随机偏转角度
                    float fixAngle = Random.Range(0f, Mathf.PI * 2);
                    // perimeter / Thickness_D 就是一个动点到相邻两个点之间的间隔, 再使之均匀分布
                    int n = Mathf.FloorToInt(Mathf.PI * 2 * r * Thickness_C);
                    // Each ring gets floor(2πr * Thickness_C) points. For r = 2 and Thickness_C =
                    // 0.5 that is floor(6.28) = 6 points, 60 degrees apart, rotated by a random
                    // start angle. A count of 0 adds no points.
                    float eachAngle = Mathf.PI * 2 / n;
                    for (int i = 0; i < n; i++)
                    {
                        float angle = fixAngle + eachAngle * i;
                        Vector2 pos = new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
                        positions.Add(pos);
                    }
                }
            }

            // 应用随机偏移
            // 去掉半径外的位置
            List<Vector2> inCircleCenterPos = new List<Vector2>();
            for (int i = 0; i < positions.Count; i++)
            {
                // Each point is jittered by up to Chaos on each axis before the radius test, so
                // points on the outer ring can be pushed out and dropped.
                positions[i] += new Vector2(UnityEngine.Random.Range(-Chaos, Chaos), UnityEngine.Random.Range(-Chaos, Chaos));
                if (positions[i].magnitude > m_radius)
                    continue;
                inCircleCenterPos.Add(positions[i]);
            }

            return inCircleCenterPos;
        }


        IEnumerator PlayUnitBornEffect(float t, int posIndex)
        {
            // Delays one slot's birth. StopAllCoroutines in StopEffect or the clear handler
            // cancels any that are still pending.
            yield return new WaitForSeconds(t);
            PlayUnitBornEffect(posIndex);
        }
        void PlayUnitBornEffect(int posInex)
        {
            // An index past the list is ignored, which covers positions shrinking before a delayed
            // birth runs.
            if (posInex >= UnitPositions.Count)
            {
                return;
            }
            int i = Random.Range(0, UnitsEffects.Length);
            string effectUnit = UnitsEffects[i];
            var unitEffect = GroupObjectPool<AreaUnitEffect>.I.Get(effectUnit);
            unitEffect.transform.parent = UnitEffectTrans;
            unitEffect.transform.localPosition = UnitPositions[posInex];
            unitEffect.ChaneSpriteLayer("effect_area_unit");
            // Units spawned here have the animator's todeath flag set; StopEffect schedules deaths
            // only for units without it.
            unitEffect.AllowAutoDeath = true;
            unitEffect.AreaEffect = this;
            unitEffect.PosIndex = posInex;
            // WaitAllEndToRelease waits for this list to empty before releasing the effect.
            AreaUnitEffects.Add(unitEffect);
        }

        IEnumerator PlayUnitDeathEffect(AreaUnitEffect unit, float t)
        {
            yield return new WaitForSeconds(t);
            unit.PlayDeath();
        }

        void ChaneSpriteLayer(string layer) 
        {
            foreach (var sr in SRs)
            {
                sr.sortingLayerName = layer;
            }
        }

        public void StartBorn()
        {
            if(UnitsEffects.Length == 0)
                return;
            // The 200-unit pool-wide limit is checked once, before any birth is scheduled.
            if(GroupObjectPool<AreaUnitEffect>.I.countActive >= 200)
                return;
            int arg = 0;
            foreach (var pos in UnitPositions)
            {
                // Each slot is born after a random delay between 0 and BornTime, which staggers
                // the units' appearance.
                StartCoroutine(PlayUnitBornEffect(UnityEngine.Random.Range(0f, BornTime), arg));
                arg++;
            }
        }

        public void StartEffect()
        {
            if (!m_destroy)
            {
                TriggerAreaEffectFunc();
                m_effect = true;
            }
        }

        public void StopEffect()
        {
            if (EffectEnd)
            {
                return;
            }
            if (areaSkill != null)
            {
                // Tells the skill that its effect is ending, then cancels pending births and
                // delayed deaths, stops hit checks and marks the effect as destroyed.
                areaSkill.PreUnEffect = true;
            }
            StopAllCoroutines();
            m_effect = false;
            m_destroy = true;
            m_ground_death = false;
            bool has_ground_death = true;
            // If the ground controller lists a clip named base_ground_death, the ground ends at
            // once through EndEffect. Otherwise the death state is played, and its exit behaviour
            // calls EndEffect.
            foreach (var clip in clips)
            {
                if (clip != null && clip.name == "base_ground_death")
                {
                    has_ground_death = false;
                    break;
                }
            }

            if (has_ground_death)
            {
                GroundAnimator.Play("death");
            }
            else
            {
                EndEffect();
            }

            // 对于群中的每个点都保证有子动画
            foreach (var unitEffect in AreaUnitEffects)
            {
                if (!unitEffect.AllowAutoDeath)
                {
                    StartCoroutine(PlayUnitDeathEffect(unitEffect, UnityEngine.Random.Range(0f, 0.2f)));
                }
            }
        }
        
        

        public void EndEffect()
        {
            m_ground_death = true;
            // Disabling the animator holds the ground on its current frame while the coroutine
            // waits for the units.
            GroundAnimator.enabled = false;
            m_effect = false;
            StartCoroutine(WaitAllEndToRelease());
        }
        
        // 群效单位结束
        public void UnitEnd(AreaUnitEffect unitEffect)
        {
            // While a looping effect is still active and the ground has not ended, a finished unit
            // is moved back to its slot and kept. If the ground has ended, the effect is not
            // looping, or the slot index lies beyond the current positions, the unit leaves the
            // list and returns to the pool.
            if (active && idleLoop && !m_ground_death && unitEffect.PosIndex < UnitPositions.Count)
            {
                unitEffect.transform.localPosition = UnitPositions[unitEffect.PosIndex];
                return;
            }

            AreaUnitEffects.Remove(unitEffect);
            GroupObjectPool<AreaUnitEffect>.I.Release(unitEffect);
        }
        IEnumerator WaitAllEndToRelease()
        {
            // Checked every frame until the ground has ended and the unit list is empty.
            yield return new WaitUntil(() =>
                m_ground_death && AreaUnitEffects.Count == 0);
            // The skill is captured first, because LastEffectEnd releases this object and
            // OnRelease clears areaSkill.
            var skill = areaSkill;
            LastEffectEnd();
            if (skill != null)
            {
                SingletonObj<SkillManager>.I.RemoveAreaSkill(skill);
            }
        }

        void LastEffectEnd()
        {
            // OnRelease sets active to false, so this guard stops a second final release.
            if (!active)
            {
                return;
            }
            foreach (var unitEffect in AreaUnitEffects)
            {
                GroupObjectPool<AreaUnitEffect>.I.Release(unitEffect);
            }
            AreaUnitEffects.Clear();
            SingletonObj<EventHub>.I.OnNotifyRemoveAreaObj(this);
            GroupObjectPool<AreaEffect>.I.Release(this);
            EffectEnd = true;
        }

        public enum AreaEffectSampleMode
        {
            PoissonDiskSample,
            CircleSample
        }

        private void TriggerAreaEffectFunc()
        {
            if (areaSkill == null)
            {
                return;
            }

            switch (areaSkill.AreaShape)
            {
                case AreaShape.Circle:
                {
                    List<Actor> m_contacts = new List<Actor>();
                    // Every actor in the current map scene is tested, and the contact list is sent
                    // even when it is empty.
                    FC.Travel(MapSceneManager.CurMapScene.ActorDic, kv =>
                    {
                        ActorObj char2D = kv.Value;
                        bool overLap = false;
                        Actor actor = char2D.Actor;
                        var x = actor.Pos.x - transform.position.x;
                        var y = actor.Pos.y - transform.position.y;
                        // Without a bound, the actor's centre must lie strictly inside the radius.
                        // With a bound, the radius grows by half the diagonal: radius 2 and
                        // diagonal 1 give 2.5, compared squared as 6.25.
                        if (char2D.RectangleBound == null)
                        {
                            overLap = x * x + y * y < m_radius_square;
                        }
                        else
                        {
                            var newRadius = m_radius + char2D.RectangleBound.Diagonal / 2;
                            overLap = (x * x + y * y < newRadius * newRadius)
                                ;
                        }

                        if (overLap)
                            m_contacts.Add(actor);
                    });
                    SingletonObj<EventHub>.I.NotifyAreaEffectHitActors(areaSkill, m_contacts);
                    break;
                }
                case AreaShape.Rectangle:
                {
                    // The rectangle uses the facing from transform.right, the fixed m_width of 1
                    // and m_radius.
                    var actors = MapEx.GetActorsInRectangle(
                        SingletonObj<MapRoomsManager>.I.CurMapRoomData,
                        transform.position,
                        transform.right,
                        m_width,
                        m_radius);
                    SingletonObj<EventHub>.I.NotifyAreaEffectHitActors(areaSkill, actors);
                    break;
                }
            }

            if (areaSkill != null)
            {
                // Every hit check re-reads the skill's range and interval, so a range change takes
                // effect at the next check and regenerates positions if the radius differs.
                UpdateAreaskill(areaSkill);
            }
        }

        public void OnGet()
        {
            active = true;
            gameObject.SetActive(true);
            GroundAnimator.enabled = true;
            // The scale is saved here so that OnRelease can undo the whole-object scaling applied
            // to non-circle shapes.
            LocalScale = transform.localScale;
            // Clearing EffectEnd lets StopEffect run again for this use.
            EffectEnd = false;
            SetAlphaUpdated();
        }

        private void OnTimeResetAreaSkill(AreaSkill skill)
        {
            if (!active)
            {
                return;
            }
            // Only the effect owning the given skill restarts; its range is reset and a hit check
            // runs immediately.
            if (skill != this.areaSkill)
            {
                return;
            }

            skill.ResetRange();
            elapsed = 0;
            intervalCount = 0;
            TriggerAreaEffectFunc();
        }

        private void OnClearBattleEffect()
        {
            if (!active)
            {
                return;
            }
            // The effect ends at once, without death animations or waiting for units.
            StopAllCoroutines();
            LastEffectEnd();
        }

        private Vector3 LocalScale;
        public void OnRelease()
        {
            active = false;
            elapsed = 0;
            intervalCount = 0;
            AreaUnitEffects.Clear();
            gameObject.SetActive(false);
            m_ground_death = false;
            m_destroy = false;
            transform.localScale = LocalScale;
            timeEnd = false;
            m_duration = 0;
            // A zero radius makes the next Init's SetSize regenerate positions even when the range
            // is unchanged.
            m_radius = 0;
            m_radius_square = 0;
            areaSkill = null;
            GroundAnimator.speed = 1;
        }

        private void SetAlphaUpdated()
        {
            if (!active)
            {
                return;
            }
            Color Color;
            Color = GameData.GetData().EffectColor;
            foreach (var sr in SRs)
            {
                sr.color = Color;
            }
        }
    }
}
