/*
 * Defines a map actor mark that stores the skill node that released it.
 */
using Dradavio;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 目标标记
    /// </summary>
    public class ActorMark : MapActorFuncs
    {
        public SkillNode ReleaseNode;
        public ActorMark(Actor actor) : base(actor)
        {
        }
    }
}
