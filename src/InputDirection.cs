/*
 * Four directions with explicit values 0 to 3, so reordering keeps their numbers.
 */
using UnityEngine;

namespace Dradavio
{
    public enum InputDirection
    {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3,
    }
}
