// Stand-in for Unity's UIBehaviour (UnityEngine.EventSystems), the base of every uGUI component. src/ uses it only
// as a base class, so it adds nothing to MonoBehaviour.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
