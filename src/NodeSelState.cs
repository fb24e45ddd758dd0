using UnityEngine;

namespace Dradavio
{
    public enum NodeSelState
    {
        Default,
        Selected,
        ReplaceSelected,
        PositionSelected,
    }
}
