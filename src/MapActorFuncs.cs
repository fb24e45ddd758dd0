/*
 * An abstract layer over MapActorSkill that adds no members of its own.
 */
using UnityEngine;

namespace Dradavio
{
    public abstract class MapActorFuncs : MapActorSkill
    {
        public MapActorFuncs(Actor actor) : base(actor)
        {
        }
    }
}
