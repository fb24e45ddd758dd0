/*
 * Summons actors around a point and tracks them for this node. When the node is attached under a
 * parent connected to the brain, it prepares a summon template actor. Each Effect raises the fire
 * event and then spawns the scaled summon count: the first actor at the chosen point and the rest
 * at random map points near it. While effecting, the node cancels duration tasks of its removed
 * summons, and on a trap node it kills a summon that an enemy touches. It also fires a matching
 * no-actor child trigger on report events.
 */
namespace Dradavio
{
    using System.Collections.Generic;

    public class SummonEffectNode : SkillEffectNode, INoActorEffect, IEffectWithPos, IActorEffect
    {
        public float SummonCount;
        public float MaxSummonCount;
        public int GetSummonCountWithEffectcale
        {
            get
            {
                // Without a parent the count is zero, which also keeps Summon from spawning
                // anything.
                if (ParentNode == null) //不需要
                    return 0;

                // The float count is scaled for the player and truncated toward zero.
                return (int)this.SummonCount.GetSummonWithAddScale(this.Player, this);
            }
        }

        //召唤出来的友方ActorData
        public Actor SummonActorData;

        //召唤物召唤范围
        private const int SummonedRange = 2; 
        
        public List<Actor> summonedLst = new List<Actor>();

        protected override void SetCsvData_Internal(CsvSkillNode csv, Swift.SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);
            this.SummonCount = csv.GetSummonCount(this, srand);
            this.MaxSummonCount = this.GetMaxSummonCount(srand);
        }

        public override void AttachParentNode(SkillNode parent)
        {
            base.AttachParentNode(parent);

            if (parent.IsConnectWithBrain)
            {
                // The template actor is built only when the parent is connected to the brain.
                // Detaching from a parent clears it again.
                this.SummonActorData = this.CreateSummonActorData(this.Player, this.CsvSkillNode.summon_id, new Pos(0, 0));
            }
        }

        public override void DetachFromParentNode(SkillNode parent)
        {
            base.DetachFromParentNode(parent);
            SummonActorData = null;
        }

        public void Effect(Actor sender)
        {
            if (sender == null)
                sender = this.Player;

            // A sender that is not on a map summons at its own position. On a map, a nearby
            // position within SummonedRange is picked instead.
            Pos pos = sender.Map == null ? sender.Pos : sender.GetNearbyPos(SummonedRange);

            ReleaseSkill(sender);
            Summon(sender, this.CsvSkillNode.summon_id, pos);
        }
        
        /// <summary>
        /// The node kind is decided by the CSV entry value alone.
        /// </summary>
        public bool IsTrapNode => this.CsvSkillNode.entry == 41;
        public bool IsMasochisticNode => this.CsvSkillNode.entry == 40;

        public void Effect(Actor sender, UnityEngine.Vector3 pos)
        {
            ReleaseSkill(sender);
            Summon(sender, this.CsvSkillNode.summon_id, pos.ToPos());
        }

        private void Summon(Actor sender, int summonerID, Pos pos)
        {
            if (this.BattleEnd)
                return;

            if(this.ParentNode == null)
                UnityEngine.Debug.LogError("null ParentNode at Summon");

            if (this.BattleEnd || !MapSceneManager.CurMapScene.CanAddSummon(this))
            {
                return;
            }

            // Example: a scaled count of 3 spawns one actor at pos and two at random points within
            // SummonedRange of pos, drawn with the player's random source.
            int count = GetSummonCountWithEffectcale;

            if (count == 0)
                return;

            this.SummonActor(sender, summonerID, pos);
            for (int i = 1; i < count; ++i)
            {
                // Without a map, every extra summon lands on the sender's own position.
                var otherPos = sender.Map == null ? sender.Pos.ToV3() : sender.Map.GetRandomPosAtMap(pos.ToV3(), SummonedRange, this.Player.SRandom);

                this.SummonActor(sender, summonerID, otherPos.ToPos());
            }
        }

        public void Effect(Actor sender, IList<Actor> targtes)
        {
            // Each target becomes its own summon point, so the fire event is raised once per
            // target.
            foreach (var target in targtes)
            {
                Effect(sender, target.Pos.ToV3());
            }
        }
 
        public override void StartEffect()
        {
            base.StartEffect();
            // These three handlers are removed again in EndEffect.
            EventHub.I.OnGameobjectReportActor += this.OnGameobjectReportActor;
            EventHub.I.OnActorColliderEnter += this.OnActorColliderEnter;

            EventHub.I.OnRemoveActor += OnRemoveActor;

        }

        private void OnRemoveActor(Actor actor, string reason)
        {
            if (actor.SummonEffectNode != this)
                return;

            // Only actors still in summonedLst have their duration task cancelled, so a repeated
            // removal notice does nothing.
            if (summonedLst.Remove(actor))
            {
                SkillTimeEX.RemovetimeTask(this, actor.SummonDurationTaskID);
            }
        }

        private void OnActorColliderEnter(Actor actor1,Actor trap)
        {
            if (this.BattleEnd)
                return;

            if (actor1 == null || trap == null)
                return;

            // The event counts only when a living summon of this node is touched by a living
            // actor.
            if (trap.Summoner == null || trap.SummonEffectNode != this || trap.State != ActorState.Alive || actor1.State != ActorState.Alive)
                return;

            // On a trap node, contact with an enemy of the summon kills the summon itself. Contact
            // with a friendly actor changes nothing.
            if (trap.IsEnemy(actor1) && IsTrapNode)
            {
                SingletonObj<ActorManager>.I.ActorDie(trap);
            }

        }

        private void OnGameobjectReportActor(SkillNode reportNode,SkillNode intervalNode, Actor sender, ActorObj obj)
        {
            if (this.BattleEnd)
                return;

            if (reportNode != this)
                return;

            // Only the child that is the reporting interval node fires, and it fires with the
            // sender.
            foreach (var child in this.GetTrigggerChildNodes<INoActorTrigger>())
            {
                if (intervalNode == child)
                {
                    child.Trigger(sender);
                }
            }

        }

        public override void EndEffect()
        {
            base.EndEffect();

            EventHub.I.OnGameobjectReportActor -= this.OnGameobjectReportActor;
            EventHub.I.OnActorColliderEnter -= this.OnActorColliderEnter;
            EventHub.I.OnRemoveActor -= this.OnRemoveActor;

        }
    }
}
