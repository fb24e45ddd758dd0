/*
 * An empty MonoBehaviour with no fields or methods.
 */
using Dradavio;
using UnityEngine;

namespace Dradavio
{
    public class AreaUnitEffectCtrl:MonoBehaviour
    {
    }
}
