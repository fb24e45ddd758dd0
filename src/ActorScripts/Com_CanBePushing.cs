/*
 * Actor script whose Pushing handler is empty, so pushing does nothing.
 */
using UnityEngine;

namespace Dradavio.ActorScripts {
    public class Com_CanBePushing : ActorFuncScript {
        public override void Pushing(Actor actor) {
        }
    }
}
