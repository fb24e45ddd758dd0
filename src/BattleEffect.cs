/*
 * Marks penalty effects; adds no behaviour beyond CharacterSkill, but the hub's debuff events take
 * this type.
 */
using UnityEngine;

namespace Dradavio 
{
    /// <summary> 
    /// 战斗限制词条基类 默认是惩罚的，可以定义为反向增益
    /// </summary>
    public class BattleEffect : CharacterSkill
    {
        public BattleEffect(Actor actor) : base(actor)
        {           
        }  
    }
}
