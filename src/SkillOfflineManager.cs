/*
 * Tracks scene objects spawned by registered skill nodes (bullets, area effects, actor objects,
 * buff effect controllers and beams) and wraps each one in a pooled GameObjCount that is ticked
 * every update. Register maps a report node to a set of interval nodes, and the EventHub handlers
 * only queue objects into AddMonoCache or RemoveMonoCache. Each OnUpdate ticks every wrapper, then
 * releases queued removals, then builds wrappers for queued additions and attaches every interval
 * node of the object's report node. Deferring changes to these queues keeps Dic unchanged while it
 * is enumerated.
 */
using System;

using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class GameObjNodeCount:IPoolItem
    {
        public SkillNode intervalNode;
        public float Count;
        public float interval;
        /// <summary>
        /// Resets every field on each Get so a reused instance carries nothing over from its
        /// previous use.
        /// </summary>
        public void OnGet()
        {
            intervalNode = null;
            Count = 0;
            interval = 0;
        }

        public void OnRelease()
        {
        }

        public class Pool:ObjectPool<GameObjNodeCount>
        {
            protected override  GameObjNodeCount CreateNewOne()
            {
                return new GameObjNodeCount();
            }
        }
    }


    public class GameObjLifeWithPos: Swift.Component,IUpdate
    {
        /// <summary>
        /// Maps each report node to its interval nodes. An object is queued only when the node it
        /// came from is a key here.
        /// </summary>
        private Dictionary<SkillNode, HashSet<SkillNode>> registerNode = new Dictionary<SkillNode, HashSet<SkillNode>>(); 

        /// <summary>
        /// Holds the live wrappers keyed by the scene object they track, at most one wrapper per
        /// object.
        /// </summary>
        public Dictionary<MonoBehaviour, GameObjCount> Dic = new Dictionary<MonoBehaviour, GameObjCount>(); 

        public override void Init()
        {
            base.Init();
            SingletonObj<EventHub>.I.OnAfterActorBorn += OnAfterActorBorn;
            SingletonObj<EventHub>.I.OnActorObjDestory += OnActorObjDestory;
            SingletonObj<EventHub>.I.OnAddActorBuffObj += OnAddActorBuffObj;
            SingletonObj<EventHub>.I.OnRemoveActorBuffObj += OnRemoveActorBuffObj;

            SingletonObj<EventHub>.I.OnBulletAdd += OnBulletAdd;
            SingletonObj<EventHub>.I.OnBulletReleased += OnBulletReleased;

            SingletonObj<EventHub>.I.OnAddAreaObj += OnAddAreaObj;
            SingletonObj<EventHub>.I.OnRemoveAreaObj += OnRemoveAreaObj;

            SingletonObj<EventHub>.I.OnBeamObjEffect += OnBeamObjEffect;
            SingletonObj<EventHub>.I.OnBeamObjRemove += OnBeamObjRemove;

            GameDriver.I.RegUpdate(this, true);
        }

        /// <summary>
        /// Beams, buffs and bullets from a node whose battle has ended are not queued. The remove
        /// handlers skip that check, so objects already tracked are still released afterwards.
        /// </summary>
        private void OnBeamObjEffect(BeamObj obj)
        {
            var node = obj.m_skill.ReleaserNode;
            if (registerNode == null || !registerNode.ContainsKey(node) || node.BattleEnd) return;
            AddMonoCache.Add(obj);
        }
        private void OnBeamObjRemove(BeamObj obj)
        {
            var node = obj.m_skill.ReleaserNode;
            if (registerNode == null || !registerNode.ContainsKey(node)) return;
            RemoveMonoCache.Add(obj);
        }

        private void OnAddAreaObj(AreaEffect obj)
        {
            if (obj.areaSkill == null) return;
            var node = obj.areaSkill.ReleaseNode;
            if (registerNode == null || !registerNode.ContainsKey(node)) return;
            AddMonoCache.Add(obj);
        }

        /// <summary>
        /// Only objects that already have a wrapper are queued for removal; pending additions are
        /// left in place.
        /// </summary>
        private void OnRemoveAreaObj(AreaEffect obj)
        {
            if (Dic.ContainsKey(obj))
            {
                RemoveMonoCache.Add(obj);
            }
        }


        private void OnBulletAdd(BulletObj obj)
        {
            if (!obj.actived || obj.SkillNode == null || obj.SkillNode.BattleEnd ||
                !registerNode.ContainsKey(obj.SkillNode)) return;
            AddMonoCache.Add(obj);
        }

        private void OnBulletReleased(BulletObj obj)
        {
            if (Dic.ContainsKey(obj))
            {
                RemoveMonoCache.Add(obj);
            }
        }

        private void OnAddActorBuffObj(ActorEffectCtrl obj)
        {
            if (obj.ActorBuff == null) return;
            var node = obj.ActorBuff.ReleaseNode;
            if (node == null  || !registerNode.ContainsKey(node) || node.BattleEnd) return;
            AddMonoCache.Add(obj);
        }

        private void OnRemoveActorBuffObj(ActorEffectCtrl obj)
        {
            if (Dic.ContainsKey(obj))
            {
                RemoveMonoCache.Add(obj);
            }
        }

        /// <summary>
        /// The summon node is preferred. The supplies node is used when there is no summon node or
        /// its battle has ended, and only the chosen node is checked for registration.
        /// </summary>
        private void OnAfterActorBorn(ActorObj obj)
        {
            SkillEffectNode node = obj.Actor.SummonEffectNode;

            if (node == null || node.BattleEnd)
            {
               node = obj.Actor.SuppliesEffectNode;
            }

            if (node == null || !registerNode.ContainsKey(node)) return;
            AddMonoCache.Add(obj);
        }

        private void OnActorObjDestory(ActorObj obj)
        {
            if (Dic.ContainsKey(obj))
            {
                RemoveMonoCache.Add(obj);
            }

            // A destroyed actor is also taken out of the pending additions, so it is not wrapped
            // in the same frame.
            if (AddMonoCache.Contains(obj))
            {
                AddMonoCache.Remove(obj);
            }
        }

        /// <summary>
        /// The HashSet keeps each interval node once per report node, so registering the same pair
        /// twice has no effect.
        /// </summary>
        public void Register(SkillNode reportNode, SkillNode intervalNode)
        {
            if (registerNode.ContainsKey(reportNode))
            {
                registerNode[reportNode].Add(intervalNode); 
            }
            else
            {
                registerNode[reportNode] = new HashSet<SkillNode>(){intervalNode};
            }
        }

        /// <summary>
        /// Wrappers already built keep their interval nodes, and the report key stays even when its
        /// set empties. Every pending addition is discarded, including those from other report
        /// nodes.
        /// </summary>
        public void UnRegister(SkillNode report, SkillNode intervalNode)
        {
            if (!registerNode.ContainsKey(report)) return; 
            registerNode[report].Remove(intervalNode);
            AddMonoCache.Clear();
        }
        
        public void OnUpdate(float deltaTime)
        {
            // Without a current map scene nothing is ticked, and both queues keep their contents
            // for a later frame.
            if (MapSceneManager.CurMapScene == null) return;
            foreach (var c in Dic)
            {
                UpDateDic(deltaTime, c.Value);
            }
            // Removals are applied before additions. An object queued for both in one frame gets a
            // fresh wrapper if it is still active and registered.
            ClearMonoObj();
            ClearAddCache();
        }

        HashSet<MonoBehaviour> RemoveMonoCache = new HashSet<MonoBehaviour>();
        HashSet<MonoBehaviour>  AddMonoCache = new HashSet<MonoBehaviour>();
        private void ClearAddCache()
        {
            // Each queued object is resolved to its source node and owner by concrete type.
            // Inactive objects, or ones missing their skill or buff, are skipped and are not
            // retried because the queue is cleared at the end.
            foreach (var obj in AddMonoCache)
            {
                SkillNode node = null;
                Actor owner = null;
                var b = obj as  BulletObj;

                if (b != null)
                {
                    if (!b.actived) continue;
                    node = b.SkillNode;
                    owner = b.m_owner;
                }
                else
                {
                    var bb = obj as AreaEffect;
                    if (bb != null)
                    {
                        if (!bb.active || bb.areaSkill == null) continue;
                        node = bb.areaSkill.ReleaseNode;
                        owner = bb.areaSkill.Releaser;
                    }
                    else
                    { 
                        var a = obj as ActorObj;
                        if (a != null)
                        {
                            if (!a.active || a.Actor == null) continue;
                            // For actors the summon node wins whenever it is set; there is no
                            // BattleEnd check at this point.
                            if (a.Actor.SummonEffectNode != null)
                            {
                                node = a.Actor.SummonEffectNode;
                            }
                            else if (a.Actor.SuppliesEffectNode != null)
                            {
                                node = a.Actor.SuppliesEffectNode;
                            }
                            owner = a.Actor;
                        }
                        else
                        {
                            var c = obj as ActorEffectCtrl;
                            if (c != null)
                            {
                                if (!c.active || c.ActorBuff == null) continue;
                                node = c.ActorBuff.ReleaseNode;
                                owner = c.ActorBuff.Releaser;
                            }
                            else
                            {
                                var d = obj as BeamObj;
                                if (d != null)
                                {
                                    if (!d.active || d.m_skill == null) continue;
                                    node = d.m_skill.ReleaserNode;
                                    owner = d.m_skill.Releaser;
                                }
                            }
                        } 
                    }
                }

                if (node != null && registerNode.TryGetValue(node, out var intervalNode))
                {
                    // An object already tracked has its old wrapper released and its pending
                    // removal cancelled. The new wrapper then carries the current interval node
                    // set.
                    if (Dic.ContainsKey(obj))
                    {
                        RemoveMonoCache.Remove(obj);
                        Dic[obj].Release_Inside();
                        Dic.Remove(obj);
                    } 
                    GameObjCount t = null;
                    // The wrapper pool is chosen by object type; an object matching none of these
                    // types is skipped.
                    if (obj is BulletObj)
                    {
                        t = ObjectPool<BulletWithTimeCount>.I.Get();
                    }
                    else if (obj is AreaEffect)
                    {
                        t = ObjectPool<AreaWithTimeCount>.I.Get();
                    }
                    else if (obj is ActorObj)
                    {
                        t = ObjectPool<ActorWithTimeCount>.I.Get();
                    }
                    else if (obj is ActorEffectCtrl)
                    {
                        t = ObjectPool<BuffWithTimeCount>.I.Get();
                    }
                    else if (obj is BeamObj)
                    {
                        t = ObjectPool<BeamWithTimeCount>.I.Get();
                    }
                    if (t == null) continue;
                    t.MonoObj = obj;
                    t.sender = owner;
                    t.reportNode = node;

                    Dic[obj] = t;
                    foreach (var interNode in intervalNode)
                    {
                        Dic[obj].AddInterNode(interNode);
                    }
                }
            }
            AddMonoCache.Clear();
        }

        public void UpDateDic(float deltaTime, GameObjCount c)
        {
            c.UpDate(deltaTime);
        }

        /// <summary>
        /// Each queued object that still has a wrapper is released through Release_Inside and
        /// dropped from Dic; objects without one are ignored.
        /// </summary>
        private void ClearMonoObj()
        {
            foreach (var t in RemoveMonoCache)
            {
                if (Dic.TryGetValue(t, out var c))
                {
                    c.Release_Inside();
                    Dic.Remove(t);
                }
            }

            RemoveMonoCache.Clear();
        }
    }
}
