/*
 * Holds three abnormal buffs. BlazeBuff records the stack when its first batch expires, removes
 * itself, and on detach during battle explodes an area skill scaled by that stack. ExecuteBuff
 * kills its owner once an HP loss leaves it at or below an HP-scale threshold. FreezeBuff raises
 * the freeze event on each added batch and clears it on each layer reduction.
 */
using System;
using Swift;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dradavio
{
    public class BlazeBuff : AbnormalBuff
    {
        int consumeLayer;

        public BlazeBuff(Actor actor) : base(actor)
        {
           
        }
       
        public override void InitSkillNode(SkillNode releaseNode)
        {
            base.InitSkillNode(releaseNode);
            EffectValue = ReleaseNode.Damage;
        }
        protected override void DurationEndEffect(SkillTaskDataWrap dataWrap)
        {
            // Only the first expiring batch records the stack. BuffLayer is read before the base
            // reduces this batch, so the whole stack counts.
            if (consumeLayer == 0)
            {
                consumeLayer = BuffLayer;
                if(Attach)
                    SingletonObj<BuffManager>.I.RemoveActorBuff(this);
            }

            base.DurationEndEffect(dataWrap);
            
        }
        

        public override void OnDetach()
        {
            base.OnDetach();
            if( MapSceneManager.CurMapScene == null || MapSceneManager.CurMapScene.BattleEnd)
                return;
            if (consumeLayer > 0 && ReleaseNode.Effecting)
            {
                // For example, 5 layers with node Damage 10 give radius 3.5 and damage 50.
                float radius = 3f + (consumeLayer) * .1f;
                int damage = ReleaseNode.Damage * consumeLayer;
                SkillNodeEx.CreateAreaskill(ReleaseNode, Releaser, Utils.ToV3(Owner.Pos), 0, 0,
                    ReleaseNode.CsvSkillNode.areaeffect_id,
                    radius, damage, createBuff: this);
                SingletonObj<EventHub>.I.NotifyOnBuffExplode(this);
            }
        }
    }

    public class ExecuteBuff : AbnormalBuff
    {

        public ExecuteBuff(Actor actor) : base(actor)
        {
            
        }
        
        public override void InitSkillNode(SkillNode releaseNode)
        {
            base.InitSkillNode(releaseNode);
            // A value of 20 sets the threshold at 0.2 of HP.
            EffectValue = GetValueFormNode("excutehpscale") / 100f;
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            EventHub.I.OnActorLoseHP += OnActorLoseHP;
        }

        void OnActorLoseHP(Actor actor, int h)
        {
            if (actor != Owner || actor.IsDead())
                return;
            // With threshold 0.2, a hit that leaves the owner at 15% HP plays the execute effect
            // and kills it, crediting Releaser and ReleaseNode.
            if (actor.GetHPScale <= EffectValue)
            {
                EventHub.I.NotifyOnAddActorEffect(actor, "executeeffect");
                SingletonObj<ActorManager>.I.ActorDie(actor,Releaser, ReleaseNode);
            }
                
        }

        public override void OnDetach()
        {
            base.OnDetach();
            EventHub.I.OnActorLoseHP -= OnActorLoseHP;
        }
    }

    public class FreezeBuff : AbnormalBuff
    {
        public FreezeBuff(Actor actor) : base(actor)
        {
            
        }

        protected override void AddLayer(SkillTaskDataWrap dataWrap)
        {
            base.AddLayer(dataWrap);
            SingletonObj<EventHub>.I.NotifyOnActorFreeze(Owner, true);
        }

        protected override void ReduceLayer(int layer, string _tid=null)
        {
            base.ReduceLayer(layer, _tid);
            // Sent after every reduction, even when layers remain.
            SingletonObj<EventHub>.I.NotifyOnActorFreeze(Owner, false);
        }
    }
}
