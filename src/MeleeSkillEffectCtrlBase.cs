/*
 * Finds the actors a melee skill hits and reports them through the event hub. Awake registers the
 * object for driver updates and for the lose-effect event, and OnDestroy removes both; IUpdate
 * runs only while active is set. Init aims the object and stores the attacker and node.
 * NotifySkillCal then picks a rectangle, full-circle or sector query by entry and angle, and
 * raises the hit event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Swift;

namespace Dradavio
{
    public abstract class MeleeSkillEffectCtrlBase : MonoBehaviour, IUpdate
    {
        Vector2 HitDir;
        protected Actor Atker;
        public MeleeEffectNode SkillNode;
        protected bool active = false;
        protected SpriteRenderer[] SRs;

        /// <summary>
        /// Overrides must call the base version, or the update registration and the event
        /// subscription are not made.
        /// </summary>
        protected virtual void Awake()
        {
            SRs = transform.GetComponentsInChildren<SpriteRenderer>();
            GameDriver.I.RegUpdate(this);
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect += OnSkillNodeLoseEffect;
        }

        void OnSkillNodeLoseEffect(SkillNode node)
        {
            if (SkillNode != node) return;
            if (!active) return;
            End();
        }

        protected virtual void OnDestroy()
        {
            GameDriver.I.RegUpdate(this, false);
            SingletonObj<EventHub>.I.OnSkillNodeLoseEffect -= OnSkillNodeLoseEffect;
        }

        public void OnUpdate(float deltaTime)
        {
            if (!active) return;
            IUpdate(deltaTime);
        }

        protected virtual void IUpdate(float deltaTime) { }

        /// <summary>
        /// dir的单位必须是面向
        /// </summary>
        public virtual void Init(MeleeEffectNode node, Actor atker, Vector3 dir)
        {
            // Turns the object so its local x axis points along dir; HitDir keeps only x and y.
            transform.right = dir;
            Atker = atker;
            HitDir = dir;
            SkillNode = node;

            if (node.CsvSkillNode.entry == 38)
            {
                foreach (var item in SRs)
                {
                    item.sortingLayerName = "area_ground_nova";
                }
            }
        }

        public void NotifySkillCal()
        {
            List<Actor> hitEnemys;
            // Entry 37 passes a third of the range and the full range as the rectangle's size
            // arguments, so a range of 9 gives 3 and 9.
            if (SkillNode.CsvSkillNode.entry == 37) 
            {
                hitEnemys = MapEx.GetActorsInRectangle(SingletonObj<MapRoomsManager>.I.CurMapRoomData, transform.position, HitDir, SkillNode.Range(Atker)/3, SkillNode.Range(Atker));
            }
            else if (SkillNode.Angle >= 360)
            {
                hitEnemys = new List<Actor>();
                // Checks every scene actor by distance alone. Actors with a rectangle bound use
                // range plus half the diagonal, so range 4 and diagonal 2 give a squared limit of
                // 25.
                MapSceneManager.CurMapScene.ActorDic.Travel(kv =>
                {
                    var ao = kv.Value;
                    bool land = false;
                    Actor a = ao.Actor; 
                    float dx = a.Pos.x - transform.position.x;
                    float dy = a.Pos.y - transform.position.y;

                    if (ao.RectangleBound == null)
                    {
                        land = dx * dx + dy * dy < SkillNode.RangeSquare(Atker);
                    }
                    else
                    {
                        float _range = SkillNode.range + ao.RectangleBound.Diagonal / 2;
                        land = (dx * dx + dy * dy) < _range * _range;
                    }
                    if (land == true)
                    {
                        hitEnemys.Add(a);
                    }
                });

            }
            else
            {
                // The half angle is passed, so an Angle of 90 allows 45 degrees on either side of
                // HitDir.
                hitEnemys = MapEx.GetActorsInSector(SingletonObj<MapRoomsManager>.I.CurMapRoomData, transform.position, SkillNode.Range(Atker), SkillNode.Angle / 2, HitDir);
            }
            
            SingletonObj<EventHub>.I.NotifyOnMeleeHitActors(SkillNode, Atker, hitEnemys);
        }

        protected virtual void End()
        {
            SingletonObj<EventHub>.I.NotifyOnMeleeEffectRelease(this);
        }
    }
}
