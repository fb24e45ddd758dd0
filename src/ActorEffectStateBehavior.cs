/*
 * Empty common base for the effect unit's animator state behaviours.
 */
using UnityEngine;

namespace Dradavio
{
    public class ActorEffectStateBehavior : StateMachineBehaviour
    {
    }
}
