/*
 * Turns healing that overflows the owner's HP into shell. The overflow event is handled only
 * during battle, only for the owner, only for positive amounts, and only when the owner is a
 * Player.
 */
namespace Dradavio
{
    public class OverTreatToShell : CharacterSkill
    {
        public OverTreatToShell(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
        
            SingletonObj<EventHub>.I.OnOverfollowAddHP += OnOverfollowAddHP;
        }

        void OnOverfollowAddHP(Actor actor, int value)
        {
            if (BattleEnd)
                return;

            if (actor != Owner) return;

            if (value <= 0) return;

            if (actor is Player player)
            {
                // The overflow amount is passed on unchanged, so 15 excess healing adds 15 shell.
                PlayerManager.I.AddShell(value);
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
        
            SingletonObj<EventHub>.I.OnOverfollowAddHP -= OnOverfollowAddHP;
        }
    }
}
