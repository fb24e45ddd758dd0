/*
 * Shows a port's compatibility by activating one of three marker objects. Fully and Front both
 * count as compatible, None as not compatible and Default as neutral; any other state hides all
 * three.
 */
using UnityEngine;

namespace Dradavio
{
    public class PortPointUnit : UIContent
    {
        [SerializeField] GameObject Compatible;
        [SerializeField] GameObject NotCompatible;
        [SerializeField] GameObject Default;

        public void SetCompatible(CompatibleState state)
        {
            Compatible.SetActive(state == CompatibleState.Fully || state == CompatibleState.Front);
            NotCompatible.SetActive(state == CompatibleState.None);
            Default.SetActive(state == CompatibleState.Default);
        }
    }
}
