/*
 * Lets the owner escape death by sacrificing its own summons. While attached, it sets
 * SummonRespawn and handles the EventHub death intercept; detach undoes both.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class SummonRespawn : CharacterSkill
    {
        public SummonRespawn(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.SummonRespawn = true;

            SingletonObj<EventHub>.I.DlgInterceptDie += OnDlgInterceptDie;
        }

        void OnDlgInterceptDie(Actor target, ref bool die)
        {
            if(target != Owner) return;

            bool c = false;
            
            // Only actors within range 4 of the dying owner are checked, the same 4 that is passed
            // to the area effect.
            List<Actor> actors = target.GetActorsInRange(4);
            
            SingletonObj<EventHub>.I.NotifyOnAddNoSkillAreaEffect("healingcircle", 0, 4, Utils.ToV2(target.Pos));

            foreach(var v in actors)
            {
                // A nearby actor is sacrificed only if its Summoner is the owner and it has a
                // SummonEffectNode or a SuppliesEffectNode.
                if(v.Summoner == target)
                {
                    if (v.SummonEffectNode != null || v.SuppliesEffectNode != null)
                    {
                        c = true;

                        SingletonObj<ActorManager>.I.ActorDie(v);
                    }
                }
            }

            // Death is cancelled when at least one summon died; otherwise die keeps its incoming
            // value.
            if (c)
            {
                die = false;
            }
            
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.SummonRespawn = false;

            SingletonObj<EventHub>.I.DlgInterceptDie -= OnDlgInterceptDie;
        }
    }
}
