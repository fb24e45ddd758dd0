/*
 * Defines two string constants, each holding its own name as text.
 */
using UnityEngine;

namespace Dradavio.AI
{
    public class ActorState
    {
        public const string ReadyToLeave = "ReadyToLeave";
        public const string CurrentTarget = "CurrentTarget";
    }
}
