/*
 * While attached, sets the owner's PhaseKill flag. When another actor touches the living owner, it
 * passes that toucher to ActorDie, with the owner as the second argument.
 */
namespace Dradavio
{
    public class PhaseKill : CharacterSkill
    {
        public PhaseKill(Actor actor) : base(actor)
        {
            
        }

        public override void OnAttach()
        {
            base.OnAttach();

            Owner.PhaseKill = true;
        }

        protected override void OnActorTouch(Actor actor, Actor by)
        {
            base.OnActorTouch(actor, by);
            
            if(actor != Owner || by == null || actor.IsDead()) return;

            // A ghost owner touched by an enemy team is skipped, so such a contact kills nobody.
            if (actor.IsGhost && actor.Team.IsEnemyEach(by.Team)) return;
            
            SingletonObj<ActorManager>.I.ActorDie(by, actor);
        }

        public override void OnDetach()
        {
            base.OnDetach();

            Owner.PhaseKill = false;
        }
    }
}
