/*
 * Passes damage-calculation calls on this object on to the assigned MeleeHitAnimationCtrl.
 */
using UnityEngine;

namespace Dradavio
{
    public class MeleeAniMessage : MonoBehaviour
    {
        public MeleeHitAnimationCtrl MeleeHitAnimationCtrl;
        public void NotifyCalMeleeSkillDamage()
        {
            MeleeHitAnimationCtrl.NotifyCalMeleeSkillDamage();
        }
    }
}
