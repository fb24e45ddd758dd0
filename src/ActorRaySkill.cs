/*
 * Defines a map actor that stores the ray effect node that released it.
 */
using Dradavio;
using UnityEngine;

namespace Dradavio
{
    public class ActorRaySkill : MapActorFuncs
    {
        public RayEffectNode ReleaseNode;

        public ActorRaySkill(Actor actor) : base(actor)
        {
        }
    }
}
