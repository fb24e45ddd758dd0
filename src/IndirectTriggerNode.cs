/*
 * Runs the node's actor effects when another part of the skill system reports an event together
 * with the actors it affected.
 */
using Swift;
using System.Collections.Generic;
using System.Linq;

namespace Dradavio
{
    /// <summary>
    /// 间接监测 玩家使用某赋能对某物体产生间接的影响
    /// </summary>
    public class IndirectTriggerNode : SkillTriggerNode, IActorEventTrigger
    {

        public void TriggerEvent(Actor sender, NodeEvent eve, IList<Actor> actors)
        {
            // A Hit event also serves nodes configured for HitDebuffEnemy, HitEliteOrBoss or
            // HitHealEnemy, after their filter is applied to the actors. Any other event that does
            // not match the configured event is ignored.
            if (CsvSkillNode.event_id != eve)
            {
                if(eve==NodeEvent.Hit)
                {
                    if(CsvSkillNode.event_id == NodeEvent.HitDebuffEnemy)
                    {
                        actors = actors.Where(a => a.ExistDebuff()).ToList();
                    }else if (CsvSkillNode.event_id == NodeEvent.HitEliteOrBoss)
                    {
                        actors = actors.Where(a => a.Csv.IsEliteOrBoss()).ToList();
                    }else if (CsvSkillNode.event_id == NodeEvent.HitHealEnemy)
                    {
                        // Keeps only actors whose HP scale is exactly 1.
                        actors = actors.Where(a => a.GetHPScale == 1).ToList();
                    }
                    else{
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            // When a filter leaves no actors, nothing fires and no activation is reported.
            if (actors.Count() == 0)
            {
                return;
            }
            // When the random check on the player's IndirectTriggerMissProbability returns true,
            // this trigger is skipped.
            if (FC.GetRandomResult0_1(Player.IndirectTriggerMissProbability, Player.BattleSRandom))
            {
                return;
            }
            foreach (IActorEffect b in GetEffectChildNodes<IActorEffect>()) { b.Effect(sender, actors);}
            TriggerActivate();
        }
    }
}
