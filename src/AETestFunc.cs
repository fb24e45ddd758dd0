using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;
using Spine.Unity.AttachmentTools;
using Swift;

namespace Dradavio
{
    /// <summary>
    /// Empty component with no fields or methods.
    /// </summary>
    public class AETestFunc : MonoBehaviour{
    }

   
}
