/*
 * Lowers OrganEfficiencyAddScale by the configured fraction on the owner and each summon, adding
 * it back on detach or when the summon is removed.
 */
using UnityEngine;

namespace Dradavio 
{
    /// <summary>
    /// 器官生产效率
    /// </summary>
    public class EfficiencyDown : BattleEffect
    {
        public EfficiencyDown(Actor actor) : base(actor)
        {
           
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 1000 lowers it by 0.1.
            target.OrganEfficiencyAddScale -= Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.OrganEfficiencyAddScale += Property_Value_Divide10000;
        }
    }
}
