/*
 * Resets a UI content's local position to zero and its scale to one, leaving rotation unchanged.
 */
using UnityEngine;

namespace Dradavio
{
    public static class UIContentExt
    {
        public static void Initialize(this UIContent content)
        {
            var trans = content.transform;
            trans.localPosition = Vector3.zero;
            trans.localScale    = Vector3.one;
        }
    }
}
