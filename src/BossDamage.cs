/*
 * While attached, adds the configured value divided by 10000 and truncated to an int to the
 * owner's BossDamage; detaching subtracts the same truncated amount.
 */
using UnityEngine;

namespace Dradavio 
{
    /// <summary>
    /// BOSS对你造成的伤害增加
    /// </summary>
    public class BossDamage : BattleEffect
    {
        public BossDamage(Actor actor) : base(actor)
        {           
        }

        public override void OnAttach()
        {
            base.OnAttach();
            // Value 15000 adds 1.
            Owner.BossDamage += (int)this.Property_Value_Divide10000;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            Owner.BossDamage -= (int)this.Property_Value_Divide10000;
        }
    }
}
