/*
 * Adds the configured value divided by 10000, truncated to an int, to the owner's
 * GetCellWithBattleTime while attached and subtracts it on detach.
 */
namespace Dradavio
{
    ///  <summary>
    /// 随着战斗时间，可以获得协议
    /// </summary>
    public class GetCellWithBattleTime : CharacterSkill
    {      
        public GetCellWithBattleTime(Actor actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            // Value 30000 adds 3; under 10000 adds 0.
            Owner.GetCellWithBattleTime += (int)Property_Value_Divide10000;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            Owner.GetCellWithBattleTime -= (int)Property_Value_Divide10000;
        }  
    }  
}
