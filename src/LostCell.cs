/*
 * Adds the scaled value to the owner's MissCellOnPickUp on attach and subtracts it on detach, so
 * stacked instances add up and each removal undoes only its own share.
 */
namespace Dradavio
{
    public class LostCell : BattleEffect
    {
        public LostCell(Actor actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();

            Owner.MissCellOnPickUp += Property_Value_Divide10000; 
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.MissCellOnPickUp -= Property_Value_Divide10000;
        }
    }
}
