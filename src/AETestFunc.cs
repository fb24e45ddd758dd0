/*
 * Declares a MonoBehaviour component that has no fields or methods.
 */
using UnityEngine;
using Swift;

namespace Dradavio
{
    public class AETestFunc : MonoBehaviour{
    }

   
}
