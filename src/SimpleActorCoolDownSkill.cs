/*
 * Base class for actor skills that fire whenever the cooldown allows. Each update calls
 * TryEffectFunc, which runs Func when CheckEffectFunc passes. Func executes the skill and then
 * starts the cooldown through SkillEx.
 */
using UnityEngine;
using Swift;
using DG.Tweening;

namespace Dradavio
{
    public abstract class SimpleActorCoolDownSkill : MapActorSkill, ICooldown
    {
        public virtual bool Ready { get; set; } = true;
        public SimpleActorCoolDownSkill(Actor actor) : base(actor)
        {
        }

        public bool Counting { get; set; } = false;
        public float CurCD { get; set; } = 0;

        protected virtual void Func()
        {
            ExcuteSkill();
            TriggerCooldown();
        }

        /// <summary>
        /// 返回触发效果的检查条件
        /// </summary>
        protected virtual bool CheckEffectFunc(Actor actor)
        {
            // TryEffectFunc passes Owner, so on that path the owner test holds and Ready alone
            // decides.
            return actor == Owner&&Ready;
        }

        public void ExcuteSkill()
        {
            SkillEx.OnExcuteCooldown(this);
        }

        public void TriggerCooldown()
        {
            SkillEx.OnTriggerCooldown(this);
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            TryEffectFunc();
        }

        /// <summary>
        /// Returns whether Func ran, for callers that need to know.
        /// </summary>
        protected bool TryEffectFunc()
        {
            if (CheckEffectFunc(Owner))
            {
                Func();
                return true;
            }
            return false;
        }
    }
}
