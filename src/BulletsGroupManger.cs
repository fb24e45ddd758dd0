/*
 * A singleton that maps group ID strings to BulletsGroup instances. AddBulletGroup stores the ID
 * on the bullet and adds it to a new or existing group. Hit and tracking checks are forwarded to
 * the bullet's group, so all bullets in a group share one hit count and one set of tracked
 * targets. Removing a group's last bullet drops the group and its history. ClearBulletHitCount
 * gives a bullet a fresh group.
 */
using System.Collections.Generic;
using Dradavio;
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class BulletsGroupManger : SingletonObj<BulletsGroupManger>
    {
        private Dictionary<string, BulletsGroup> BulletsGroupsDic = new Dictionary<string, BulletsGroup>();

        public void AddBulletGroup(string GroupID, BulletObj obj)
        {
            if (obj == null)
            {
                Debug.LogError("can not add null BulletObj");
            }

            // The ID written here is the key every later lookup for this bullet uses.
            obj.BulletsGroupHashcode = GroupID;

            if (BulletsGroupsDic.TryGetValue(GroupID, out BulletsGroup group))
            {
                group.Bullets.Add(obj);
            }
            else
            {
                BulletsGroup newGroup = new BulletsGroup();
                newGroup.Bullets.Add(obj);
                BulletsGroupsDic.Add(GroupID, newGroup);
            }
        }

        public bool CheckBulletCanEffect(BulletObj bulletObj, Actor target)
        {
            //X系列子弹 忽略同组判定
            if (bulletObj.ignoreGroupEffectCheck) return true;

            if (bulletObj.BulletsGroupHashcode == null)
            {
                Debug.LogError("uninit bullet at CheckBulletCanEffect");
            }

            if (!BulletsGroupsDic.ContainsKey(bulletObj.BulletsGroupHashcode))
            {
                Debug.LogError("unknow BulletObj");
            }

            // The budget is per group, not per bullet. With MaxHitTimes 1, two bullets in the same
            // group can hit a given actor only once in total.
            return BulletsGroupsDic[bulletObj.BulletsGroupHashcode].CheckCanEffect(bulletObj, target);
        }

        public void RemoveBullet(BulletObj bulletObj)
        {
            if (bulletObj.BulletsGroupHashcode == null)
            {
                Debug.LogError("uninit bullet at CheckBulletCanEffect");
            }

            BulletsGroupsDic.TryGetValue(bulletObj.BulletsGroupHashcode, out BulletsGroup group);

            if (group != null)
            {
                group.Bullets.Remove(bulletObj);
                // The group's hit counts and track reservations go away with its last bullet.
                if (group.Bullets.Count == 0)
                {
                    BulletsGroupsDic.Remove(bulletObj.BulletsGroupHashcode);
                }
            }
        }

        public void ClearBulletHitCount(BulletObj bulletObj)
        {
            if (bulletObj.BulletsGroupHashcode == null)
            {
                // A bullet that was never registered is left as it is.
                return;
            }

            // Leaving the old group first lets that group be dropped if this was its last bullet.
            // The bullet then starts empty in a group under a new UID.
            RemoveBullet(bulletObj);

            AddBulletGroup(FC.CreateUID(), bulletObj);
        }

        public bool CheckCanTrack(BulletObj bulletObj, Actor target, bool IfTrueAddToList = true)
        {
            if (bulletObj.BulletsGroupHashcode == null)
            {
                Debug.LogError("uninit bullet at CheckCanTrack");
            }

            if (!BulletsGroupsDic.ContainsKey(bulletObj.BulletsGroupHashcode))
            {
                Debug.LogError("unknow BulletObj");
            }

            // Tracking reservations are shared by every bullet in the same group.
            return BulletsGroupsDic[bulletObj.BulletsGroupHashcode].CheckCanTrack(bulletObj, target, IfTrueAddToList);
        }
    }
}
