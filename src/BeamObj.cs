/*
 * Draws a pooled beam between two transforms and applies its periodic hit checks. Init takes the
 * skill, owner, endpoints and table row, and fits the head and tail sprites. OnUpdate then runs
 * each tick: it ends the beam if an endpoint is lost, the ends are too far apart or the duration
 * runs out, redraws the line as the update type says, and raises hits on a fixed interval.
 * RemoveBeam hands the object back to the pool and drops the skill. OnRelease resets the per-use
 * state so the next Init starts clean.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dradavio
{
    //光束obj
    public class BeamObj : MonoBehaviour, IUpdate, IPoolItem
    {
        private LineRenderer LineRenderer;    //光束
        private CsvBeam m_csv;
        public enum BeamType
        {
            Linear,     //线性
            Bezier,     //曲线
        }
        private BeamType m_beam_type;
        private Vector3 m_control;      //贝塞尔曲线控制点
        public Transform m_start;
        public Transform m_end;
        public Vector3 m_start_p;
        public Vector3 m_end_p;
        private BeamSkill.UpdateType m_update_type;                         //技能更新类型
        private float m_duration;                                                                   //持续时间  
        /// <summary>
        /// Seconds elapsed since this use began, compared against m_duration.
        /// </summary>
        private float count;
        private Actor m_owner;
        public BeamSkill m_skill;

        private float MaxDistance;
        private SpriteRenderer HeadRender;
        private SpriteRenderer TailRender;
        /// <summary>
        /// World-unit lengths of the head and tail sprites; 0 means no sprite was loaded for that
        /// end.
        /// </summary>
        private float HeadLenth;
        private float TailLenth;

        /// <summary>
        /// Time since the last hit tick, also fed to the material as "_time".
        /// </summary>
        private float interval;
        /// <summary>
        /// Set after the first UpdateLine so UpdateType.Never draws the points only once per use.
        /// </summary>
        private bool updated;
        private const int segmentNum = 10;  //分段数目

        private bool _freezed;
        /// <summary>
        /// True between OnGet and OnRelease; RemoveBeam and SetEffectAlpha do nothing while it is
        /// false.
        /// </summary>
        public bool active;

        private void Awake()
        {
            LineRenderer = GetComponent<LineRenderer>();
            if (LineRenderer == null)
            {
                LineRenderer = gameObject.AddComponent<LineRenderer>();
            }

            LineRenderer.textureMode = LineTextureMode.Tile;
            HeadRender = transform.Find("head").GetComponent<SpriteRenderer>();
            TailRender = transform.Find("tail").GetComponent<SpriteRenderer>();

            // These subscriptions live for the whole object lifetime, across pool reuse, and are
            // undone only in OnDestroy, so each handler filters by m_skill.
            this.RegUpdate(true);
            EventHub.I.OnGameFreeze += OnGameFreeze;
            EventHub.I.OnBeamResume += OnBeamResume;
            EventHub.I.OnRemoveBeam += OnRemoveBeam;
            EventHub.I.OnEffectAlphaUpdated += SetEffectAlpha;
        }

        private void OnBeamResume(BeamSkill skill)
        {
            if (skill != m_skill) return;
            // Hides the line only for the beam whose skill matches.
            LineRenderer.enabled = false;
        }

        private void OnBeamEffect(BeamSkill skill)
        {
            if (skill != m_skill) return;
            LineRenderer.enabled = true;
            interval = 0;
        }

        //初始化光束
        public void Init(BeamSkill skill, Actor sender, int tid, Transform start, Transform end,
            BeamSkill.UpdateType type, float duration)
        {
            m_skill = skill;
            m_owner = sender;
            m_csv = CsvManager.Instance.GetCsvBeam(tid);
            // Linear or Bezier shape comes from the table row, not from the caller.
            m_beam_type = m_csv.type;
            m_duration = duration;
            m_start = start;
            m_end = end;
            MaxDistance = skill.MaxLength;
            m_update_type = type;

            // Head and tail are frames 1 and 3 of the same beam resource.
            Sprite head = AssetManager.LoadBeamSprite(m_csv.res, 1, gameObject);
            Sprite tail = AssetManager.LoadBeamSprite(m_csv.res, 3, gameObject);

            if (head != null)
            {
                HeadRender.sprite = head;
                // Pixel width over pixels-per-unit gives world units, e.g. 64 px at 100 ppu is
                // 0.64.
                HeadLenth = HeadRender.sprite.rect.width / HeadRender.sprite.pixelsPerUnit;
            }

            if (tail != null)
            {
                TailRender.sprite = tail;
                TailLenth = TailRender.sprite.rect.width / TailRender.sprite.pixelsPerUnit;
            }
        }

        public void OnUpdate(float deltaTime)
        {
            if (_freezed) return;

            // Losing either endpoint transform ends the beam at once.
            if (m_start == null || m_end == null)
            {
                RemoveBeam();
                return;
            }

            //根据距离判断光束是否结束
            if (Vector3.Distance(m_start.position, m_end.position) >= MaxDistance)
            {
                RemoveBeam();
                return;
            }

            switch (m_update_type)
            {
                case BeamSkill.UpdateType.Never:
                    //仅更新一次点
                    if (!updated) UpdateLine();
                    break;
                case BeamSkill.UpdateType.Frame:
                    //逐帧更新点
                    UpdateLine();
                    break;
            }

            //伤害判定

            interval += deltaTime;
            // The table interval is divided by 1000 before comparing, e.g. 250 gives 0.25; with
            // 0.26 accumulated, one hit fires and 0.01 carries over.
            if (interval >= m_csv.interval / 1000f)
            {
                interval = interval - m_csv.interval / 1000f;
                TriggerBeamFunc();
            }

            // Setting a value on sharedMaterial affects every renderer that uses this material.
            LineRenderer.sharedMaterial.SetFloat("_time", interval);

            count += deltaTime;
            // The duration check runs after this tick's hit, so the last tick can still deal
            // damage.
            if (count >= m_duration)
            {
                RemoveBeam();
            }
        }

        public void RemoveBeam()
        {
            // Returns early when active is false (OnRelease clears it), so a second removal in the
            // same tick does not release the object again.
            if (!active)
                return;
            GroupObjectPool<BeamObj>.I.Release(this);
            SkillManager.I.RemoveBeamSkill(m_skill);
        }

        private void UpdateLine()
        {
            //根据开始结束物体更新控制点
            if (m_start != null)
            {
                // The line starts half the head's length along the beam, e.g. 0.64 head length
                // moves the start 0.32 toward the end.
                Vector3 dir = m_end.position - m_start.position;
                m_start_p = m_start.position + dir.normalized * HeadLenth / 2;

                if (HeadLenth != 0)
                {
                    // Turns the head's +x axis to point along the beam, from start to end.
                    HeadRender.transform.right = dir.normalized;
                    HeadRender.transform.position = m_start.position;
                }
            }

            if (m_end != null)
            {
                // Direction here runs end to start, so the tail is pulled back toward the start by
                // half its length, and -dir points it along the beam too.
                Vector3 dir = m_start.position - m_end.position;
                m_end_p = m_end.position + dir.normalized * TailLenth / 2;

                if (TailLenth != 0)
                {
                    TailRender.transform.right = -dir.normalized;
                    TailRender.transform.position = m_end.position;
                }
            }

            updated = true;

            switch (m_beam_type)
            {
                case BeamType.Linear:
                    DrawLine();
                    break;
                case BeamType.Bezier:
                    DrawBezierCurve();
                    break;
            }
        }
        
        //直线绘制
        private void DrawLine()
        {
            LineRenderer.positionCount = 2;
            LineRenderer.SetPosition(0, m_start_p);
            LineRenderer.SetPosition(1, m_end_p);
        }

        //绘制贝塞尔曲线
        private void DrawBezierCurve()
        {
            // segmentNum sets how finely the curve is sampled between start, control and end.
            Vector3[] points = BezierUtils.GetBezierPoints(m_start_p, m_control, m_end_p, segmentNum);

            // 清空原有位置
            LineRenderer.positionCount = points.Length;

            // 设置新位置
            for (int i = 0; i < points.Length; i++)
            {
                LineRenderer.SetPosition(i, points[i]);
            }
        }

        private void TriggerBeamFunc()
        {
            switch (m_beam_type)
            {
                case BeamType.Linear:
                    Vector3 dir = m_end_p - m_start_p;
                    // Finds the owner's enemies in a rectangle from the start point along the
                    // beam, as long as the line and as wide as the table width divided by 100.
                    List<Actor> enemies = MapSceneManager.CurMapScene.MapRoomData.GetActorsInRectangle(m_start_p, dir.normalized, m_csv.width / 100f,
                        dir.magnitude, (a) => { return m_owner.IsEnemy(a); });
                    //伤害
                    EventHub.I.NotifyBeamHitActors(m_skill, enemies);
                    break;
                case BeamType.Bezier:
                    // Bezier beams raise no hits here.
                    break;
            }
        }

        private void OnRemoveBeam(BeamSkill skill)
        {
            if (skill == m_skill)
                RemoveBeam();
        }

        private void OnGameFreeze(bool b)
        {
            _freezed = b;
        }

        private void OnDestroy()
        {
            this.RegUpdate(false);
            EventHub.I.OnGameFreeze -= OnGameFreeze;
            EventHub.I.OnBeamResume -= OnBeamResume;
            EventHub.I.OnRemoveBeam -= OnRemoveBeam;
            EventHub.I.OnEffectAlphaUpdated -= SetEffectAlpha;
        }

        public void OnGet()
        {
            active = true;
            gameObject.SetActive(true);
            // Reapplies the color, since alpha events that arrive while the beam is inactive
            // return early.
            SetEffectAlpha();
        }

        public void OnRelease()
        {
            active = false;
            gameObject.SetActive(false);
            // Clears the per-use counters so a reused beam restarts its duration, hit timer and
            // first draw.
            count = 0;
            interval = 0;
            updated = false;
            // Init sets these only when a sprite loads, so zeroing them stops a reused beam from
            // keeping the old lengths and makes UpdateLine skip placing a missing sprite.
            HeadLenth = 0;
            TailLenth = 0;
            EventHub.I.NotifyOnBeamObjRemove(this);
        }

        private void SetEffectAlpha()
        {
            if (!active) return;
            // The same effect color goes on the head, the tail and both ends of the line.
            Color c = GameData.GetData().EffectColor;
            HeadRender.color = c;
            TailRender.color = c;
            LineRenderer.startColor = LineRenderer.endColor = c;
        }

        public class Pool : GroupObjectPool<BeamObj>
        {
            protected override BeamObj CreateNewOne(string groupName)
            {
                // Loads the beam prefab named by the pool group under MapScene.NotDestoryTran and
                // returns its BeamObj.
                GameObject obj = AssetManager.LoadBeam(groupName, true, MapScene.NotDestoryTran);
                if (obj == null)
                {
                    Debug.LogError("can not find beam obj " + groupName);
                }

                return obj.GetComponent<BeamObj>();
            }
        }
    }
}
