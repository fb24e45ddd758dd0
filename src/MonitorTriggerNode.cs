/*
 * While the node is active, this class listens to battle events and runs its position-based child
 * effects. The events are a bullet released by its parent node, a beam of that parent being
 * removed, and an actor supplied or summoned by that parent leaving the scene. StartEffect
 * subscribes four EventHub handlers and EndEffect removes the same four, so these reactions happen
 * only between those two calls. Every path ends in Effect, which runs each IEffectWithPos child at
 * every position and calls TriggerActivate. When the node has a brain and
 * Player.CochleaMultTrigger is set, Effect also schedules a second pass 0.1 seconds later. The
 * crit handler rewrites crit results for skill nodes whose parent is this node, depending on the
 * CSV entry.
 */
using Swift;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class MonitorTriggerNode : SkillTriggerNode, IActorEventTrigger
    {
        /// <summary>
        /// Each actor contributes one position, taken from its Pos at call time. An empty actor
        /// list still reaches Effect, which then runs no child effect but still calls
        /// TriggerActivate.
        /// </summary>
        public void TriggerEvent(Actor sender, NodeEvent eve, IList<Actor> actors)
        {
            // EffectDurationEnd and DeadTrigger fire effects; OnRemoveActor passes DeadTrigger, so
            // removed actors trigger effects at their positions.
            if (eve != NodeEvent.EffectDurationEnd && eve != NodeEvent.DeadTrigger)
            {
                return;
            }

            var transforms = new List<Vector3>();
            foreach (var actor in actors)
            {
                transforms.Add(actor.Pos.ToV3());
            }

            Effect(sender, transforms);
        }
        /// <summary>
        /// The children run nested over the positions: two IEffectWithPos children and two
        /// positions give four Effect calls.
        /// </summary>
        private void Effect(Actor sender, List<Vector3> pos)
        {
            foreach (var node in GetEffectChildNodes<IEffectWithPos>())
            {
                foreach (var p in pos)
                {
                    node.Effect(sender, p);
                }
            }

            TriggerActivate();

            if (this.GetBrain() == null)
            {
                Debug.Log("effecting node with no brain");
                return;
            }

            // The positions are copied so the delayed lambda holds its own list, which later
            // changes to the caller's list cannot alter.
            List<Vector3> pos_list = new List<Vector3>();
            foreach (var p in pos)
            {
                pos_list.Add(p);
            }
            if (Player.CochleaMultTrigger)
            {
                // The repeat pass is only reached when a brain exists and the flag is set. It
                // replays the child effects but does not call TriggerActivate again.
                this.AddTimeTask(0.1f, () => { DeleayEffect(sender, pos_list); });
            }
        }

        private void DeleayEffect(Actor sender, IList<Vector3> pos_list)
        {
            // The scheduled pass is dropped if the battle ended, or if the sender has no scene
            // object any more, during the 0.1 second delay.
            if (BattleEnd || MapSceneManager.CurMapScene.GetActorObj(sender) == null)
            {
                return;
            }
            foreach (var node in GetEffectChildNodes<IEffectWithPos>())
            {
                foreach (var p in pos_list)
                {
                    node.Effect(sender, p);
                }
            }
        }

        public override void StartEffect()
        {
            base.StartEffect();
            SingletonObj<EventHub>.I.OnRemoveActor += OnRemoveActor;
            SingletonObj<EventHub>.I.OnBeamObjRemove += OnBeamObjRemove;
            SingletonObj<EventHub>.I.OnBulletReleased += OnBulletReleased;
            SingletonObj<EventHub>.I.DlgChangeCritRes += OnChangeCritRes;
        }
        void OnBulletReleased(BulletObj obj)
        {
            if (BattleEnd)
            {
                return;
            }

            // Only bullets whose SkillNode is exactly this node's parent pass. The effect uses the
            // bullet's position at release and its m_owner as sender.
            if (obj.SkillNode != ParentNode)
            {
                return;
            }
            var sender = obj.m_owner;
            var pos = new List<Vector3>();
            pos.Add(obj.transform.position);
            Effect(sender, pos);
        }
        void OnBeamObjRemove(BeamObj obj)
        {
            if (BattleEnd)
            {
                return;
            }

            // m_skill is checked first because every later check dereferences it. The releaser
            // node must also still be effecting.
            if (obj.m_skill == null)
            {
                return;
            }
            if (!obj.m_skill.ReleaserNode.Effecting)
            {
                return;
            }
            if (ParentNode != obj.m_skill.ReleaserNode)
            {
                return;
            }
            if (MapSceneManager.CurMapScene == null)
            {
                return;
            }
            if (MapSceneManager.CurMapScene.BattleEnd)
            {
                return;
            }
            var sender = obj.m_skill.Releaser;
            var pos = new List<Vector3>();
            // Both the beam's start point and its end point are passed, so each child effect runs
            // twice per removed beam.
            pos.Add(obj.m_start_p);
            pos.Add(obj.m_end_p);
            Effect(sender, pos);
        }
        void OnRemoveActor(Actor actor, string reason)
        {
            if (BattleEnd)
            {
                return;
            }

            // SuppliesEffectNode takes precedence, and SummonEffectNode is only consulted when it
            // is null. An actor tied to neither node is ignored.
            SkillEffectNode node = actor.SuppliesEffectNode;
            if (node == null)
            {
                node = actor.SummonEffectNode;
            }
            if (node == null)
            {
                return;
            }
            if (ParentNode != node)
            {
                return;
            }
            // Removals with reason "sceneclear" fire nothing. Any other reason fires DeadTrigger
            // with the actor's Summoner as sender, at the actor's position.
            if (reason != "sceneclear")
            {
                var sender = actor.Summoner;
                TriggerEvent(sender, NodeEvent.DeadTrigger, new List<Actor>() { actor });
            }
        }
        void OnChangeCritRes(Actor target, SkillNode node, ref bool isCrit, ref int changeLevel)
        {
            // Only skill nodes whose direct parent is this node are affected. Entry 55 forces a
            // crit and entry 56 forces a non-crit, both setting changeLevel to 1. Any other entry
            // leaves both ref values as they came in.
            if (node.ParentNode != this)
            {
                return;
            }
            if (CsvSkillNode.entry == 55)
            {
                isCrit = true;
                changeLevel = 1;
            }
            else if (CsvSkillNode.entry == 56)
            {
                isCrit = false;
                changeLevel = 1;
            }

        }

        public override void EndEffect()
        {
            base.EndEffect();
            // These removals must mirror the StartEffect subscriptions one for one, or the
            // handlers keep firing after the node ends.
            SingletonObj<EventHub>.I.OnRemoveActor -= OnRemoveActor;
            SingletonObj<EventHub>.I.OnBeamObjRemove -= OnBeamObjRemove;
            SingletonObj<EventHub>.I.OnBulletReleased -= OnBulletReleased;
            SingletonObj<EventHub>.I.DlgChangeCritRes -= OnChangeCritRes;
        }
    }
}
