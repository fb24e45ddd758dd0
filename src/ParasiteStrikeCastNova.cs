/*
 * Fires its effect on every update in which Ready is true, then starts the cooldown. ExcuteSkill
 * and TriggerCooldown hand this object, with its ICooldown state Ready, Counting and CurCD, to
 * SkillEx.
 */
using UnityEngine;
using Swift;
using DG.Tweening;

namespace Dradavio
{
    public class ParasiteStrikeCastNova : MapActorSkill, ICooldown
    {
        public bool Ready { get; set; } = true;

        public ParasiteStrikeCastNova(Actor actor) : base(actor)
        {
        }

        public bool Counting { get; set; } = false;
        public float CurCD { get; set; } = 0;

        void CreateAreaSkill()
        {
            ExcuteSkill();
            TriggerCooldown();
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            // Ready starts true, so the first update after creation fires at once.
            if (Ready)
            {
                CreateAreaSkill();
            }   
        }
        
        public void ExcuteSkill()
        {
            SkillEx.OnExcuteCooldown(this);
        }

        public void TriggerCooldown()
        {
            SkillEx.OnTriggerCooldown(this);
        }
    }
}
