/*
 * Turns the end of animation states into game events, and queues skill-attack callbacks on an
 * actor's animation timeline. Init subscribes Register to AnimationStatesManager's state changes.
 * Only End transitions reach StateEnd, which picks an EventHub notification by state ID and passes
 * the actor token along. The AddSkillAttackStateEvent overloads capture their arguments in a
 * closure and attach it to the SkillPreMotionEnd motion event. The attack effect therefore fires
 * when the skill's wind-up finishes, not when it is queued.
 */
using AnimationDradavio;
using UnityEngine;

namespace Dradavio
{
    public class AnimationStateEventHub : SingletonObj<AnimationStateEventHub>
    {
        public delegate void EmitterAttackAniDelegate(ProjectileDataWrap wrap);
        public delegate void MeleeAttackAniDelegate(MeleeEffectNode node, Actor atker, Vector3 hitDir);
        public delegate void AttackWithAreaAniDelegate(Skill form, Vector2 pos, int groundID);
        public void Init()
        {
            // Each call adds another subscription, so calling Init twice would forward every End
            // transition twice.
            AnimationStatesManager.Ins.StatesChange += Register;
        }

        void Register(string stateID, AnimationStatesStates state, string token)
        {
            if (state == AnimationStatesStates.End)
            {
                StateEnd(stateID, token);
            }
        }

        public void StateEnd(string stateID, string token)
        {
            // State IDs that match none of the branches are ignored; Skill, Skill1 and Skill2 all
            // end with the same skill notification.
            if (stateID == AnimationStateName.Attack)
            {
                SingletonObj<EventHub>.I.NotifyAttackEnd(token);
            }
            else if (stateID == AnimationStateName.Dodge)
            {
                SingletonObj<EventHub>.I.NotifyDodgeRollEnd(token);
            }
            else if (stateID == AnimationStateName.Active)
            {
                // The chest-open event needs an Actor, so the token is resolved through
                // ActorManager here instead of being passed on as it is.
                SingletonObj<EventHub>.I.NotifyChestOpen(ActorManager.I.GetActorByToken(token));
            }
            else if (stateID == AnimationStateName.Die)
            {
                SingletonObj<EventHub>.I.NotifyOnDieAnimationEnd(token);
            }
            else if (stateID == AnimationStateName.Reborn)
            {
                SingletonObj<EventHub>.I.NotifyOnRebornAnimationEnd(token);
            }
            else if (stateID == AnimationStateName.Born)
            {
                SingletonObj<EventHub>.I.NotifyOnActorBornAnimationEnd(token);
            }
            else if (stateID == AnimationStateName.Skill || stateID == AnimationStateName.Skill1 || stateID == AnimationStateName.Skill2)
            {
                SingletonObj<EventHub>.I.NotifyOnActorSkillAnimationEnd(token);
            }
            
        }

        public void AddSkillAttackStateEvent(ActorAnimationStateEventBroadcast actorAnimationStateEvent, EmitterAttackAniDelegate action, ProjectileDataWrap wrap)
        {
            actorAnimationStateEvent.AddAction(AnimationMotionEvent.SkillPreMotionEnd, () =>
            {
                // wrap is the value captured at registration time; a null action makes the queued
                // callback do nothing.
                action?.Invoke(wrap);
            });
        }
        
        public void AddSkillAttackStateEvent(ActorAnimationStateEventBroadcast actorAnimationStateEvent, MeleeAttackAniDelegate action, MeleeEffectNode node, Actor atker, Vector3 hitDir)
        {
            actorAnimationStateEvent.AddAction(AnimationMotionEvent.SkillPreMotionEnd, () =>
            {
                action?.Invoke(node, atker, hitDir);
            });
        }
        
        public void AddSkillAttackStateEvent(ActorAnimationStateEventBroadcast actorAnimationStateEvent, AttackWithAreaAniDelegate action, Skill form, Vector2 pos, int groundID)
        {
            actorAnimationStateEvent.AddAction(AnimationMotionEvent.SkillPreMotionEnd, () =>
            {
                action?.Invoke(form, pos, groundID);
            });
        }
    }
}
