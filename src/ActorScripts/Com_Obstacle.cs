/*
 * Actor script that adds nothing beyond its ActorFuncScript base class.
 */
using UnityEngine;

namespace Dradavio.ActorScripts {
    public class Com_Obstacle : ActorFuncScript {
    }
}
