/*
 * Listens to the global HP-loss event in addition to MapActorSkill's collision hook. It ignores
 * the event while FreezeMsg is set or when another actor lost HP. Otherwise it calls
 * SkillEx.GetNearbyPos with this skill and 3f.
 */
using UnityEngine;

namespace Dradavio
{
    public class SwampNarcissusHurtBuff : MapActorSkill
    {
        public SwampNarcissusHurtBuff(Actor actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.OnActorLoseHP += I_OnActorLoseHP;
        }
        
        public override void OnDetach()
        {
            base.OnDetach();
            // Unhooking here matters because the event source is a shared singleton that would
            // otherwise keep calling a detached skill.
            SingletonObj<EventHub>.I.OnActorLoseHP -= I_OnActorLoseHP;
        }

        private void I_OnActorLoseHP(Actor arg1, int arg2)
        {
            if (FreezeMsg)
                return;
            OnActorLoseHP(arg1,arg2);
        }

        protected virtual void OnActorLoseHP(Actor actor,int value)
        {
            if (actor == Owner)
            {
                SkillEx.GetNearbyPos(this, 3f);
            }
        }
    }
}
