using UnityEngine;

namespace Dradavio
{
    public enum NodeSelState
    {
        Default,
        Selected,
        ReplaceSelected,
        PositionSelected,
        /// <summary>
        /// Other screens' names for the same states: Select is Selected; UnSelected and
        /// NotActive show no frame, as Default.
        /// </summary>
        Select = Selected,
        UnSelected = Default,
        NotActive = Default,
    }
}
