/*
 * Pooled bundle of per-shot settings handed from a skill to a projectile emitter and its bullets.
 * The nested Pool creates fresh instances, and OnRelease resets them for reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class ProjectileDataWrap : IPoolItem
    {
        /// <summary>
        /// -1 is the value restored on release.
        /// </summary>
        public int emitterid = -1;
        public Actor Atker;
        public SkillNode SkillNode;
        public Action NoEmitterAction;
        public Vector3 startPos = Vector3.zero;
        public float shootSpeedAddScale = 0;
        public int exPenetrateCount = 0;
        public int exChainCount = 0;
        public bool ignoreGroupEffectCheck = false;
        public int ChargeTimes = 0;
        public List<Actor> IgnoreTargets = new List<Actor>();
        public float NextFireInterval = 0;                              //下次攻击等待间隔
        public int BulletSpeed;
        public int PenetrateCount;
        public int ChainCount;
        public int BulletCount;
        public float BulletDuration;
        public float radius;
        public Transform emitterTrans;
        public void OnGet()
        {
        }

        /// <summary>
        /// Atker, NoEmitterAction, BulletSpeed, PenetrateCount, ChainCount and radius are not reset
        /// here and keep their last values, so code taking a wrap from the pool must set them;
        /// IgnoreTargets is cleared but keeps its list.
        /// </summary>
        public void OnRelease()
        {
            emitterid = -1;
            SkillNode = null;
            startPos = Vector3.zero;
            shootSpeedAddScale = 0;
            exPenetrateCount = 0;
            exChainCount = 0;
            ignoreGroupEffectCheck = false;
            ChargeTimes = 0;
            NextFireInterval = 0;
            IgnoreTargets.Clear();
            BulletCount = 0;
            BulletDuration = 0;
            emitterTrans = null;
        }

        public class Pool : ObjectPool<ProjectileDataWrap>
        {
            protected override ProjectileDataWrap CreateNewOne()
            {
                return new ProjectileDataWrap();
            }
        }
    }
}
