/*
 * Adds the configured fraction to CellManagementAddScaleAtBattleStart on the owner and on each
 * summon, subtracting it again on detach or when the summon is removed.
 */
using UnityEngine;

namespace Dradavio 
{
    ///  <summary>
    /// 每层开始额外获得协议农场评分
    /// </summary>
    public class CellManagement : CharacterSkill
    {
        public CellManagement(Actor actor) : base(actor)
        {
           
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            // Value 1000 adds 0.1.
            target.CellManagementAddScaleAtBattleStart += Property_Value_Divide10000;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.CellManagementAddScaleAtBattleStart -= Property_Value_Divide10000;
        }  
    }
}
