/*
 * Collision damage with a short phased state afterwards. When an enemy touches the living owner,
 * the owner takes 1 damage plus BossDamage if the toucher is a boss. If it survives, it is marked
 * phased, and a timer later ends that state. The timer id is kept in ghostTaskID, so battle end
 * can cancel it and end the phase at once. A touch from a non-actor tagged "deathring" also starts
 * a phase, without a source.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dradavio
{
    public class CollisionDamageFuncs : MapActorFuncs
    {
        string ghostTaskID;
        public CollisionDamageFuncs(Actor actor) : base(actor)
        {
        }

        /// <summary>
        /// Replaces the enemy-only test from MapActorSkill, so every target counts as damageable.
        /// </summary>
        public override bool CanDamageTarget(Actor target)
        {
            return true;
        }

        protected override void OnActorTouch(Actor actor, Actor by)
        {
            if (actor != Owner || by == null || Owner.State != ActorState.Alive)
                return;

            if (!by.IsEnemy(Owner))
            {
                return;
            }

            // This runs before the ghost and battle-end checks, so it applies even while the owner
            // is phased, and damage handling still continues after it.
            if (actor.PhaseKill)
            {
                SingletonObj<ActorManager>.I.ActorDie(by, actor, null);
            }

            // A phased owner takes no collision damage, and once the battle has ended no new phase
            // starts.
            if (actor.IsGhost)
                return;
            if (MapSceneManager.CurMapScene.BattleEnd)
            {
                return;
            }
            EnterPhase(actor,by);
            base.OnActorTouch(actor, by);
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnActorTouchNoneActor+=I_OnActorTouchNoneActor;
            SingletonObj<EventHub>.I.OnBattleEndLogic+=OnBattleEndLogic;
        }

        private void OnBattleEndLogic()
        {
            // A non-empty id means a phase timer is pending. Cancelling it and calling ExistGhost
            // ends the phased state now instead of when the timer finishes.
            if (!string.IsNullOrEmpty(ghostTaskID))
            {
                SkillTimeEX.RemovetimeTask(this,ghostTaskID);
                ExistGhost(Owner);
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnActorTouchNoneActor -= I_OnActorTouchNoneActor;
            SingletonObj<EventHub>.I.OnBattleEndLogic-=OnBattleEndLogic;
        }

        private void I_OnActorTouchNoneActor(Actor arg1, string arg2)
        {
            // FreezeMsg silences the handler. The virtual hook lets subclasses change the
            // reaction.
            if (FreezeMsg)
                return;
            OnActorTouchNoneActor(arg1,arg2);
        }

        protected virtual void OnActorTouchNoneActor(Actor actor, string tag)
        {
            if (actor != Owner||Owner.State!=ActorState.Alive||actor.IsGhost)
                return;

            // Only the "deathring" tag starts a phase. With no source actor there is no boss
            // bonus.
            if (tag == "deathring")
            {
                EnterPhase(actor, null);
            }
        }

        public void EnterPhase(Actor target,Actor by)
        {
            if (target.IsGhost)
                return;

            // Base damage is 1. A Boss or EpicBoss source adds the target's BossDamage, so
            // BossDamage 2 gives 3.
            var hurt = 1;
            if (by != null)
            {
                if (by.Csv.monstertype == MonsterType.Boss || by.Csv.monstertype == MonsterType.EpicBoss)
                {
                    hurt += target.BossDamage;
                }
            }

            DamageCalc.Excute(null, target, damage: hurt);
            // If the hit killed the owner, no phased state or timer is started.
            if (Owner.IsDead())
            {
                return;
            }
            
            SingletonObj<EventHub>.I.NotifyEnterPhasedState(target,true);
            var timeSacle = 1f;
            var player = target as Player;
            if (player != null)
            {
                // The phase lasts 1 × (1 + node count × PhaseTimeAddScale) seconds. With 4 nodes
                // and 0.25 that is 2 seconds.
                var selectCount = player.AllSkillNodes.Count;
                timeSacle += selectCount * player.PhaseTimeAddScale;
            }
            // A new phase overwrites any earlier stored id.
            ghostTaskID =  SkillTimeEX.AddTimeTask(this, 1f * timeSacle, () => { ExistGhost(target); });
        }

        void ExistGhost(Actor target)
        {
            // Clearing the id first tells OnBattleEndLogic that no timer is pending.
            ghostTaskID = null;
            SingletonObj<EventHub>.I.NotifyEnterPhasedState(target, false);
        }
    }
}
