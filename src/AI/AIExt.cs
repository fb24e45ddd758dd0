using System;

namespace Dradavio.AI
{
    /// <summary>
    /// Gives map actors their AI: one StateMachine per actor, named after its UID and run by SMMgr.
    /// The machine is chosen by the actor's Actor.csv ai_type; it re-plans every RethinkInterval
    /// seconds and steers the actor with the AI move, escape and keep-moving requests of EventHub,
    /// which ActorObj carries out on the nav mesh.
    /// </summary>
    public static class AIExt
    {
        public static AIStateMachineManager SMMgr { get; set; }

        /// <summary>
        /// Seconds between two decisions of a machine.
        /// </summary>
        public const float RethinkInterval = 0.5f;
        /// <summary>
        /// A follower stays put while this close to whoever it follows.
        /// </summary>
        public const float FollowDistance = 3f;

        private const string StateIdle = "Idle";
        private const string StateChase = "Chase";
        private const string StateFollow = "Follow";

        private static string MachineName(Actor actor)
        {
            return "AI_" + actor.UID;
        }

        public static StateMachine GetAIStateMachine(this Actor actor)
        {
            if (SMMgr == null || actor == null)
            {
                return null;
            }
            return SMMgr.Get(MachineName(actor));
        }

        /// <summary>
        /// (Re)starts the actor's AI; the player, non-unit actors and Dummy units get none.
        /// </summary>
        public static void StartAI(this Actor actor)
        {
            if (SMMgr == null || actor == null)
            {
                return;
            }
            StopAI(actor);
            var csv = actor.Csv;
            if (actor is Player || csv == null || csv.is_player || actor.Type != ActorType.Unit)
            {
                return;
            }
            var sm = Create(actor, csv.ai_type);
            if (sm != null)
            {
                SMMgr.Add(sm);
            }
        }

        public static void StopAI(this Actor actor)
        {
            if (SMMgr == null || actor == null)
            {
                return;
            }
            if (SMMgr.Get(MachineName(actor)) != null)
            {
                SMMgr.Del(MachineName(actor));
                SingletonObj<EventHub>.I.NotifyActorAIKeepMoving(actor, false);
            }
        }

        private static StateMachine Create(Actor actor, AIType type)
        {
            switch (type)
            {
                case AIType.Dummy:
                    return null;
                case AIType.HoldAttack:
                    return new StateMachine(MachineName(actor)).AddState(StateIdle, null);
                case AIType.FollowPlayer:
                    return Thinking(actor, StateFollow, () => Follow(actor));
                case AIType.ChaseEscapeAttack:
                    return Thinking(actor, StateChase, () => ChaseOrEscape(actor));
                case AIType.ChaseAttack:
                    return Thinking(actor, StateChase, () => Chase(actor, actor.AttackRange));
                default:
                    // Chase and the kamikaze kinds run straight at their target.
                    return Thinking(actor, StateChase, () => Chase(actor, 0));
            }
        }

        /// <summary>
        /// A machine whose one working state calls think at once and then every RethinkInterval.
        /// </summary>
        private static StateMachine Thinking(Actor actor, string stateName, Action think)
        {
            float elapsed = RethinkInterval;
            return new StateMachine(MachineName(actor)).AddState(stateName, dt =>
            {
                elapsed += dt;
                if (elapsed < RethinkInterval)
                {
                    return;
                }
                elapsed = 0;
                if (actor.Map == null || actor.IsDead())
                {
                    return;
                }
                think();
            });
        }

        private static Actor NearestEnemy(Actor actor)
        {
            return actor.GetNearestActor(a => actor.IsEnemy(a) && !a.IsDead());
        }

        /// <summary>
        /// Walks to the nearest enemy and stops once within stopRange (0: walk right onto it).
        /// </summary>
        private static void Chase(Actor actor, float stopRange)
        {
            var target = NearestEnemy(actor);
            if (target == null || (stopRange > 0 && actor.Distance(target) <= stopRange))
            {
                Stop(actor);
                return;
            }
            MoveTo(actor, target.Pos.x, target.Pos.y);
        }

        /// <summary>
        /// Backs off to EscapeRange from an enemy that came closer, otherwise chases to AttackRange.
        /// </summary>
        private static void ChaseOrEscape(Actor actor)
        {
            var target = NearestEnemy(actor);
            if (target == null)
            {
                Stop(actor);
                return;
            }
            float dis = actor.Distance(target);
            if (actor.EscapeRange > 0 && dis < actor.EscapeRange)
            {
                // ActorObj runs from the threat point along the line away from it.
                SingletonObj<EventHub>.I.NotifyActorAIKeepMoving(actor, true);
                SingletonObj<EventHub>.I.NotifyActorAIEscape(actor, target.Pos.x, target.Pos.y);
                return;
            }
            Chase(actor, actor.AttackRange);
        }

        /// <summary>
        /// Keeps within FollowDistance of the summoner, or of the player for unsummoned followers.
        /// </summary>
        private static void Follow(Actor actor)
        {
            Actor leader = actor.Summoner ?? Player.GetPlayer();
            if (leader == null || leader == actor || actor.Distance(leader) <= FollowDistance)
            {
                Stop(actor);
                return;
            }
            MoveTo(actor, leader.Pos.x, leader.Pos.y);
        }

        /// <summary>
        /// ActorObj only follows its nav agent (and keeps Actor.Pos in step) while told to keep
        /// moving, so every move request goes with that flag.
        /// </summary>
        private static void MoveTo(Actor actor, float x, float y)
        {
            SingletonObj<EventHub>.I.NotifyActorAIKeepMoving(actor, true);
            SingletonObj<EventHub>.I.NotifyActorAIMove(actor, x, y);
        }

        private static void Stop(Actor actor)
        {
            SingletonObj<EventHub>.I.NotifyActorAIKeepMoving(actor, false);
        }
    }
}
