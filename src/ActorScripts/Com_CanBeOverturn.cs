/*
 * Actor script whose Interact handler is empty, so interacting does nothing.
 */
using UnityEngine;

namespace Dradavio.ActorScripts {
    public class Com_CanBeOverturn : ActorFuncScript {
        public override void Interact(Actor actor) {
        }
    }
}
