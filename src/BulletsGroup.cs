/*
 * Shared hit and tracking bookkeeping for the bullets of one group. CheckCanEffect counts hits per
 * actor and allows at most MaxHitTimes per group. CheckCanTrack reserves a target so that only one
 * bullet in the group tracks it.
 */
using System.Collections.Generic;
using System.Linq;
using Dradavio;
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class BulletsGroup
    {
        public const int MaxHitTimes = 1;

        public List<BulletObj> Bullets = new List<BulletObj>();
        public Dictionary<Actor, int> HitActorTimes = new Dictionary<Actor, int>();

        public bool CheckCanEffect(BulletObj bulletObj, Actor target)
        {
            // The first hit on an actor is recorded as 1 and allowed. With MaxHitTimes 1, every
            // later call for that actor returns false.
            if (!HitActorTimes.ContainsKey(target))
            {
                HitActorTimes.Add(target, 1);
                return true;
            }

            //HitActorTimes会存到下一帧。。在下一帧逻辑出来前一帧的子弹就飞行了一小段距离，还在原位置的Actor还是可以被打到
            //HitActorTimes这里添加判断break即可，这样同一帧打相同随时只能击中1次
            if (HitActorTimes[target] >= MaxHitTimes) return false;

            //允许击中目标
            HitActorTimes[target]++;
            return true;
        }

        //可追踪的目标缓存，保证只有一个子弹追踪他
        private HashSet<Actor> TrackActors = new HashSet<Actor>();

        /// <summary>
        /// With addToList false this only asks whether the target is free and reserves nothing.
        /// Reservations are never released here.
        /// </summary>
        public bool CheckCanTrack(BulletObj bulletObj, Actor target, bool addToList)
        {
            if (TrackActors.Contains(target))
            {
                return false;
            }

            if (addToList)
            {
                TrackActors.Add(target);
            }

            return true;
        }
    }
}
