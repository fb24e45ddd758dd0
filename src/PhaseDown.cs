/*
 * Shortens phase time by subtracting the scaled value from the owner's PhaseTimeAddScale on attach
 * and adding it back on detach.
 */
namespace Dradavio
{
    public class PhaseDown : BattleEffect
    {
        public PhaseDown(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.PhaseTimeAddScale -= Property_Value_Divide10000;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.PhaseTimeAddScale += Property_Value_Divide10000;
        }
    }
}
