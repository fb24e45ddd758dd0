/*
 * An ActorMark subtype that adds no members of its own.
 */
using Dradavio;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    ///     被动触发技能节点的标记
    /// </summary>
    public class MarkTriggerNodeMark : ActorMark
    {
        public MarkTriggerNodeMark(Actor actor) : base(actor)
        {
        }
    }
}
