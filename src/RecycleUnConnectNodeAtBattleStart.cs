/*
 * Turns on the owner's RecycleUnConnectNodeAtBattleStart flag while the skill is attached and
 * turns it off on detach; nothing is counted, so one detach clears it.
 */
namespace Dradavio
{
    public class RecycleUnConnectNodeAtBattleStart : CharacterSkill
    {
        public RecycleUnConnectNodeAtBattleStart(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();

            Owner.RecycleUnConnectNodeAtBattleStart = true;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.RecycleUnConnectNodeAtBattleStart = false;
        }
    }
}
