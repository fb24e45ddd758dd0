/*
 * Fires ray skills from a centre point at the nearest eligible actors and applies hit effects when
 * a ray reports contact. Effect_Inside scans the current map's actors and keeps up to EffectCount
 * living actors that CanEffectActor accepts within EffectRange of the centre. It then creates one
 * ray per kept actor. Hits arrive later through EventHub while the node is between StartEffect and
 * EndEffect, and each hit gets a notification, child Hit triggers and damage.
 */
using System.Collections.Generic;

namespace Dradavio
{
    public class RayEffectNode : SkillEffectNode, IActorEffect, INoActorEffect, IEffectWithPos
    {
        private float EffectRange;
        private int EffectCount;

        protected override void SetCsvData_Internal(CsvSkillNode csv, Swift.SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);
            // Range and count are computed once, when the CSV row is loaded.
            EffectRange = this.GetMaxRayEffectRange(srand);
            EffectCount = this.GetMaxRayEffectCount(srand);
        }
        
        public override void StartEffect()
        {
            base.StartEffect();

            EventHub.I.OnRaySkillHitActor += this.OnRaySkillHitActor;
        }
        
        private void OnRaySkillHitActor(ActorRaySkill skill, Actor target)
        {
            // Hits from rays released by other nodes are ignored, and so are hits on dead targets.
            if (skill.ReleaseNode != this||target.IsDead())
                return;
            
            // The single target is wrapped in a new one-element list for the notification and
            // again for each child trigger.
            EventHub.I.NotifyOnSkillNodeHitActors(this, skill.Releaser, new System.Collections.Generic.List<Actor> { target });

            foreach (var child in this.GetTrigggerChildNodes<IActorEventTrigger>())
            {
                child.TriggerEvent(skill.Releaser, NodeEvent.Hit, new System.Collections.Generic.List<Actor> { target });
            }
            
            this.ResolvesDamage(skill.Releaser, target);
            
        }
        
        public override void EndEffect()
        {
            base.EndEffect();
            EventHub.I.OnRaySkillHitActor -= this.OnRaySkillHitActor;
        } 

        public void Effect(Actor sender, IList<Actor> targtes)
        {
            // Each target is handled as its own centre, so the fire event and the nearest-actor
            // scan run once per target.
            foreach (var target in targtes)
            {
                Effect_Inside(sender, target.Pos.ToV2());
            }
        }
        
        public void Effect(Actor sender)
        { 
            Effect_Inside(sender, sender.Pos.ToV2());
        }

        public void Effect(Actor sender, UnityEngine.Vector3 pos)
        {
            // Converting pos to a Vector2 drops its z component.
            Effect_Inside(sender, pos);
        }
        private void Effect_Inside(Actor sender, UnityEngine.Vector2 center)
        {
            // A zero count has to return here, because the selection below indexes the last array
            // slot. The map scene may also refuse further rays for this node.
            if (EffectCount == 0 || this.BattleEnd || !MapSceneManager.CurMapScene.CheckRayCanAdd(this))
                return;
            
            this.ReleaseSkill(sender);
            // Each slot holds an actor and its distance, and filled slots are kept sorted farthest
            // first. An empty slot has a null key.
            var effectActors = new System.Collections.Generic.KeyValuePair<ActorObj, float>[EffectCount];
            
            foreach (var item in MapSceneManager.CurMapScene.ActorDic)
            {
                var actorObj = item.Value;
                if (actorObj.Actor.State == ActorState.Alive && CanEffectActor(sender, actorObj.Actor))
                {
                    // The Vector2 centre is widened to a Vector3 with z set to zero before the
                    // distance is measured.
                    var dis = UnityEngine.Vector3.Distance(center, actorObj.Actor.Pos.ToV3());
                    
                    if (dis > EffectRange)
                        continue;

                    // While a slot is still free, the actor is inserted before the first stored
                    // entry whose distance is not greater than its own, and the later entries
                    // shift right. Example with three slots holding 5 and 3: distance 4 passes 5,
                    // meets 3, and the array becomes 5, 4, 3.
                    if (effectActors[effectActors.Length - 1].Key == null)
                    {
                        var tmp = new System.Collections.Generic.KeyValuePair<ActorObj, float>(actorObj, dis);
                        for (int i = 0; i < effectActors.Length; ++i)
                        {
                            if (effectActors[i].Key == null)
                            {
                                effectActors[i] = tmp;
                                break;
                            }
                            else if (!(dis < effectActors[i].Value))
                            {
                                for (int j = effectActors.Length - 1; j > i; --j)
                                {
                                    effectActors[j] = effectActors[j - 1];
                                }

                                effectActors[i] = tmp;
                                break;
                            }
                        }
                    }
                    else if (dis < effectActors[0].Value)
                    {
                        int index = 0;
                        for (int i = 1; i < effectActors.Length; ++i)
                        {
                            if (effectActors[i].Value < dis)
                            {
                                break;
                            }
                            index = i;
                            effectActors[i - 1] = effectActors[i];
                        }
                        effectActors[index] = new System.Collections.Generic.KeyValuePair<ActorObj, float>(actorObj, dis);
                    }
                }
            }

            // Rays are created for the farthest target first, and creation stops as soon as the
            // battle ends.
            foreach (var targetKv in effectActors)
            {
                if (this.BattleEnd)
                    break;

                if (targetKv.Key == null)
                    continue;

                this.CreateAndAddActorRaySkill(sender, targetKv.Key.Actor);
            }
        }
    }
}
