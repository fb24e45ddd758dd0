/*
 * Increments the owner's RefreshRarity on attach and decrements it on detach, so two attached
 * instances give 2 and each detach removes one.
 */
namespace Dradavio
{
    public class RefreshRarity : CharacterSkill
    {
        public RefreshRarity(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();
            
            Owner.RefreshRarity++;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            
            Owner.RefreshRarity--;
        }
    }
}
