// Stand-in for UnityEngine (Unity engine): Screen, Display and Cursor. Holds only what src/ calls.
// There is no window: one 1920x1080 display, and the screen keeps the size last set.
namespace UnityEngine
{
    public static class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        internal static bool s_FullScreen;

        /// <summary>Stand-in: back to the start size (StandIn.Engine.Reset).</summary>
        internal static void ResetState()
        {
            s_Width = 1920;
            s_Height = 1080;
            s_FullScreen = false;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width > 0)
            {
                s_Width = width;
            }
            if (height > 0)
            {
                s_Height = height;
            }
            s_FullScreen = fullscreen;
        }
    }

    public class Display
    {
        private static readonly Display[] s_Displays = { new Display() };

        internal Display()
        {
        }

        public static Display[] displays
        {
            get { return s_Displays; }
        }

        public bool active
        {
            get { return true; }
        }

        public int systemWidth
        {
            get { return 1920; }
        }

        public int systemHeight
        {
            get { return 1080; }
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
