/*
 * Abstract base for projectile components that holds flight, hover, chain, reflection, penetration
 * and circling state in fields for subclasses. SetStartValue seeds a flight from a ProjectileAttr:
 * it records the direction, start position and elapsed duration and moves the transform to the
 * start. ClearData resets the fields to their declared defaults. Because SetStartValue appends
 * ignored actors rather than replacing them, ClearData must run before reuse or the ignore list
 * keeps the previous flight's actors.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Dradavio
{
    public abstract class ProjectileObj : MonoBehaviour
    {
        /// <summary>
        /// _curDuration lets a flight begin partway through its duration. The direction is
        /// normalized once and kept both as the original and the current direction. The chained
        /// assignment places the transform at attr.Start and records that point as both m_start and
        /// m_lastPosition.
        /// </summary>
        public virtual void SetStartValue(ProjectileAttr attr, float _curDuration = 0f)
        {
            m_attr = attr;
            c_duration = _curDuration;
            ori_dir = m_dir = attr.Dir.normalized;
            m_start = m_lastPosition = transform.position = attr.Start;
            m_ignore.AddRange(attr.Ignores);
        }

        /// <summary>
        /// The reset values match the field initializers, for example a chain range of 5 and a
        /// radius of 0.1. The lists and dictionaries are cleared in place rather than replaced.
        /// Setting transform.right to Vector3.right turns the object so its local x axis faces
        /// world right again.
        /// </summary>
        public void ClearData()
        {
            m_projectile = ProjectileType.Bullet;
            m_owner = null;
            m_ignore.Clear();
            ori_dir = Vector3.zero;
            m_start = Vector3.zero;
            m_dir = Vector3.zero;
            m_velocity = 0;
            m_duration = 0;
            m_scattering_id = 0;
            m_scattering_count = 0;
            m_reflection_count = 0;
            m_chain_count = 0;
            ori_chain_count = 0;
            m_chain_range = 5;
            m_ownerObj = null;
            c_reflection = 0;
            c_duration = 0;
            m_lastPosition = default(Vector3);
            m_attr = null;
            m_target = null;
            m_targetobj = null;
            m_radius_addspeed = 0;
            radius = .1f;
            isClockWise = false;
            emitterPos = default(Vector3);
            penetrate_count = 0;
            c_penetrate_count = 0;
            areaeffect_id = 0;
            guidedtype = 0;
            rotate_speed = 0;
            hover_time = 0;
            hover_count = 0;
            timeover_hover = false;
            enterHover = false;
            hover_clearhitcount_intervel = 0;
            hover_clearhitcount_count = 0;
            initial_distance_owner = 0;
            circle_angle_count = 0;
            circle_center = default(Vector3);
            FlyDistance = 0;
            ignoreGroupEffectCheck = false;
            Chaining = false;
            this.transform.right = Vector3.right;
            SkillNode = null;
            reportPosCountDic.Clear();
            reportPosIntervalDic.Clear();
            IgnoreActors.Clear();
            before_hover_velocity = 0;
            start_pos = default(Vector3);
            BornFrame = 0;
        }

        protected CsvProjectile m_csv;
        protected ProjectileType m_projectile = ProjectileType.Bullet;
        public Actor m_owner;
        /// <summary>
        /// Filled from attr.Ignores in SetStartValue; IgnoreActors below is a separate public list,
        /// and both are emptied by ClearData.
        /// </summary>
        protected List<Actor> m_ignore = new List<Actor>();
        protected Vector3 ori_dir;
        protected Vector3 m_start;
        protected Vector3 m_dir;
        protected float m_velocity;
        protected float before_hover_velocity;
        protected float node_velocity;
        protected float m_duration;
        protected int m_scattering_id;
        protected int m_scattering_count;
        protected int m_reflection_count;
        protected int m_chain_count;
        protected int ori_chain_count;
        protected float m_chain_range = 5f;
        protected ActorObj m_ownerObj;
        protected int c_reflection;
        protected float c_duration;
        protected Vector3 m_lastPosition;
        protected ProjectileAttr m_attr;
        protected Actor m_target;
        protected GameObject m_targetobj;
        protected float m_radius_addspeed;
        /// <summary>
        /// These two string-keyed tables are only cleared in ClearData; they are not filled by
        /// SetStartValue.
        /// </summary>
        protected Dictionary<string, float> reportPosIntervalDic = new Dictionary<string, float>();
        protected Dictionary<string, float> reportPosCountDic = new Dictionary<string, float>();
        protected float radius = 0.1f;
        protected bool isClockWise;
        protected Vector3 emitterPos;
        protected int penetrate_count;
        protected int c_penetrate_count;
        protected int areaeffect_id;
        protected GuideTargetType guidedtype;
        protected float rotate_speed;
        protected float hover_time;
        protected float hover_count;
        protected bool timeover_hover;
        protected bool enterHover;
        protected float hover_clearhitcount_intervel;
        protected float hover_clearhitcount_count;
        protected float initial_distance_owner;
        protected float initial_circle_perimeter;
        protected float circle_angle_count;
        protected Vector3 circle_center;
        protected Vector3 start_pos;
        protected float FlyDistance;
        public List<Actor> IgnoreActors = new List<Actor>();
        public bool ignoreGroupEffectCheck;
        public bool Chaining;
        public SkillNode SkillNode;
        public int BornFrame;
    }
}
