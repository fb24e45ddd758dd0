/*
 * Adds the configured fraction to MaxChargeAddScale on the owner and its summons, and removes it
 * again on detach or when a summon is removed.
 */
using UnityEngine;

namespace Dradavio 
{
    /// <summary>
    /// 膀胱惩罚
    /// </summary>
    public class BladderDown : BattleEffect
    {
        public BladderDown(Actor actor) : base(actor)
        {
           
        }

        protected override void SetAttribute(Actor target)
        {          
            base.SetAttribute(target);
            // Unlike most penalties here this adds, so value 2000 raises the scale by 0.2.
            target.MaxChargeAddScale += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.MaxChargeAddScale -= Property_Value_Divide10000;
        }
    }
}
