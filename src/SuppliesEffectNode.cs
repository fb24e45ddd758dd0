/*
 * Drops supply pickups near a point. The node's scaled recover power sets how many pickups each
 * effect creates. Each pickup lands at a random map point within the owning player's sight range
 * of the chosen position, and its reward type is set once it is created. While effecting, the node
 * also fires matching no-actor child triggers on report events. On a freeze request naming this
 * node, it applies the node's configured buff to each enemy of the sender in range.
 */
using UnityEngine;
namespace Dradavio
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine.Assertions;

    public class SuppliesEffectNode : SkillEffectNode, INoActorEffect, IEffectWithPos, IActorEffect
    {
        public float RecoverPower;
        private int dropActorID;

        public EnumSuppliesType SuppliesType;


        public int GetRecoverPowerWithAddScale
        {
            get
            {
                // Without a parent the power is zero, so NodeEffect drops nothing.
                if (ParentNode == null) //不需要
                    return 0;

                return (int)this.RecoverPower.GetRecoverPowerWithAddScale(this.Player, this);
            }
        }

        protected override void SetCsvData_Internal(CsvSkillNode csv, Swift.SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);
            dropActorID = csv.supplies_actor_id;
            this.RecoverPower = this.GetRecover(srand);
            this.SuppliesType = csv.supplies_type;
            
        }

        public void Effect(Actor sender)
        {
            if (sender == null)
                sender = this.Player;

            // A sender that is not on a map uses its own position. On a map, a nearby position is
            // picked with a range argument of 1.
            var pos = sender.Map == null ? sender.Pos : sender.GetNearbyPos(1);
            
            ReleaseSkill(sender);
            NodeEffect(sender, pos);
        }

        public void Effect(Actor sender, Vector3 pos)
        {
            ReleaseSkill(sender);
            NodeEffect(sender, pos.ToPos());
        }

        public void Effect(Actor sender, IList<Actor> targtes)
        {
            // The fire event is raised once, and then supplies drop around each target.
            ReleaseSkill(sender);

            foreach(var target in targtes)
            {
                NodeEffect(sender, target.Pos);
            }
        }

        private void NodeEffect(Actor sender,Pos pos)
        {
            if (this.BattleEnd)
                return;

            //往某个区域随机生成若干掉落物
            if (GetRecoverPowerWithAddScale == 0 || this.Player == null)
                return;
            
            // The loop bound is the scaled power, read again on each test. Example: a scaled power
            // of 2.7 truncates to 2 pickups.
            for (int i = 0; i < GetRecoverPowerWithAddScale; i++)
            {
                // Sight range is truncated to an int radius. Without a map, every pickup lands on
                // the sender.
                var randPos = sender.Map == null? sender.Pos.ToV3() : sender.Map.GetRandomPosAtMap(pos.ToV3(), (int)this.Player.SightRange, this.Player.SRandom);

                this.CreateSupplies(sender, dropActorID, randPos.ToPos(), (a)=>
                {
                    // The callback finds the first SuppliesReward among the new actor's map
                    // functions and gives it this node's supplies type.
                    var reward = a.MapFuncs.FirstOrDefault(s=>s is SuppliesReward) as SuppliesReward;
                    reward.SetSuppliesType(this.SuppliesType, this);
                });
            }
        }

        private void OnGameobjectReportActor(SkillNode reportNode,SkillNode intervalNode, Actor sender, ActorObj obj)
        {
            if (this.BattleEnd)
                return;

            // Reports without an actor are ignored, as are reports for other nodes.
            if (reportNode != this|| obj.Actor == null)
                return;

            foreach (var child in this.GetTrigggerChildNodes<INoActorTrigger>())
            {
                if (intervalNode == child)
                {
                    child.Trigger(sender);
                }
            }
        }

        public override void StartEffect()
        {
            base.StartEffect();
            EventHub.I.OnGameobjectReportActor += this.OnGameobjectReportActor;

            EventHub.I.OnFreezeAllEnemy += OnFreezeAllEnemy;
        }

        private void OnFreezeAllEnemy(Actor sender, SkillNode node)
        {
            if (node != this || this.BattleEnd)
                return;

            // Each enemy of the sender inside this node's range for that sender receives the buff
            // from the CSV row, with the remaining arguments passed as written.
            var tmp = sender.GetActorsInRange(Range(sender), false, (a) => sender.IsEnemy(a));
            foreach (var target in tmp)
            {
                this.CreateAndAddBuff(this.CsvSkillNode.buff_id, target, sender, 4,1);
            }
        }

        public override void EndEffect()
        {
            base.EndEffect();
            EventHub.I.OnGameobjectReportActor -= this.OnGameobjectReportActor;
            EventHub.I.OnFreezeAllEnemy -= OnFreezeAllEnemy;
        }
    }
}
