using UnityEngine.Events;
using UnityEngine.UI;

namespace Dradavio
{
    public static class ButtonExt
    {
        /// <summary>
        /// Adds the callback to the button's onClick through OpManager under the default operation
        /// name; se false clicks silently.
        /// </summary>
        public static void AddClickOp(this Button btn, UnityAction callback, bool se = true)
        {
            OpManager.Instance.AddClickOp(btn.onClick, OpDefine.DefaultOpName, callback, se);
        }
    }
}
