/*
 * While attached, adds the configured value divided by 10000 to the owner's AlertDown and
 * subtracts it on detach; summoned actors are not touched.
 */
using UnityEngine;

namespace Dradavio 
{
    ///  <summary>
    /// 慌张减伤
    /// </summary>
    public class AlertDown : BattleEffect
    {
        public AlertDown(Actor actor) : base(actor)
        {
           
        }

        public override void OnAttach()
        {
            base.OnAttach();    
            Owner.AlertDown += Property_Value_Divide10000;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            Owner.AlertDown -= Property_Value_Divide10000;
        }
    }
}
