/*
 * Lowers DamageAddScale by the configured fraction on the owner and each summon, adding it back on
 * detach or summon removal.
 */
using UnityEngine;

namespace Dradavio 
{
    /// <summary>
    /// 伤害惩罚
    /// </summary>
    public class DamageDown : BattleEffect
    {
        public DamageDown(Actor actor) : base(actor)
        {
           
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 2000 lowers it by 0.2.
            target.DamageAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.DamageAddScale += Property_Value_Divide10000;
        }
    }
}
