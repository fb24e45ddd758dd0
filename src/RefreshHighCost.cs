/*
 * Adds the scaled value, truncated to int, to the owner's FixedRollCost on attach and subtracts
 * the same truncated amount on detach; 2.9 becomes 2.
 */
namespace Dradavio
{
    public class RefreshHighCost : CharacterSkill
    {
        public RefreshHighCost(Actor actor) : base(actor)
        {
           
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.FixedRollCost += (int)Property_Value_Divide10000;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.FixedRollCost -= (int)Property_Value_Divide10000;
        }
    }
}
