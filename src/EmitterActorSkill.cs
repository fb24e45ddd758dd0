/*
 * An interaction that accepts only the current player. Its effect is empty and skips the base
 * call, so interaction stays enabled.
 */
using UnityEngine;

namespace Dradavio
{
    public class EmitterActorSkill: InteractSkill
    {
        public EmitterActorSkill(Actor actor) : base(actor)
        {
        }

        public override bool CheckInteract(Actor actor1)
        {
            return actor1 == Player.GetPlayer();
        }

        public override void InteractEffect(Actor actor)
        {
        }
    }
}
