// Stand-in for UnityEngine (Unity engine): the legacy Input class and Touch. Holds only what
// src/ calls. There is no mouse or touch screen: the values are what the stand-in sets
// (the Input System stand-in mirrors its mouse position here).
namespace UnityEngine
{
    public static class Input
    {
        internal static Vector3 s_MousePosition;
        internal static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        /// <summary>A copy of the current touches.</summary>
        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
        }

        public static int touchCount
        {
            get { return s_Touches.Length; }
        }

        internal static void ResetState()
        {
            s_MousePosition = Vector3.zero;
            s_Touches = new Touch[0];
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }
}
