/*
 * Sets the text of a warning label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class NodeWarningUnit : UIContent
    {
        [SerializeField] private Text WarningText;

        public void ShowWarning(string text)
        {
            WarningText.text = text;
        }
    }
}
