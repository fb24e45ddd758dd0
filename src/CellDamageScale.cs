/*
 * Adds the configured fraction to CellAddDamageScale_20_Cell on the owner and each summon, and
 * removes it on detach or when a summon is removed.
 */
using UnityEngine;

namespace Dradavio 
{
    /// <summary>
    /// 协议评分加成
    /// </summary>
    public class CellDamageScale : CharacterSkill
    {
        public CellDamageScale(Actor actor) : base(actor)
        {
           
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 500 adds 0.05; a negative value lowers the scale.
            target.CellAddDamageScale_20_Cell += Property_Value_Divide10000;
        }

        protected override  void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.CellAddDamageScale_20_Cell -= Property_Value_Divide10000;
        }  
    }
}
