// Stand-in for UnityEngine.Screen (Unity engine): the window and display. There is no real
// display: the stand-in's display has one mode, 1920x1080 at 60 Hz, and an unknown dpi (0, as the
// engine reports when it can't tell). The window starts full screen at that size and keeps the
// size and full-screen flag that SetResolution sets.
namespace UnityEngine
{
    public static class Screen
    {
        private static readonly Resolution s_displayMode = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        private static int s_width = s_displayMode.width;
        private static int s_height = s_displayMode.height;
        private static bool s_fullScreen = true;
        private static int s_refreshRate = s_displayMode.refreshRate;

        public static int width
        {
            get { return s_width; }
        }

        public static int height
        {
            get { return s_height; }
        }

        public static bool fullScreen
        {
            get { return s_fullScreen; }
        }

        /// <summary>Dots per inch of the display; 0 when unknown.</summary>
        public static float dpi
        {
            get { return 0f; }
        }

        /// <summary>The display modes: a new array each time.</summary>
        public static Resolution[] resolutions
        {
            get { return new Resolution[] { s_displayMode }; }
        }

        /// <summary>
        /// The display's current mode: the window's size and refresh rate when full screen,
        /// otherwise the desktop's mode.
        /// </summary>
        public static Resolution currentResolution
        {
            get
            {
                if (!s_fullScreen)
                {
                    return s_displayMode;
                }
                return new Resolution { width = s_width, height = s_height, refreshRate = s_refreshRate };
            }
        }

        /// <summary>
        /// Sets the window's size and full-screen flag; a preferred refresh rate of 0 keeps the
        /// display's own.
        /// </summary>
        public static void SetResolution(int a_width, int a_height, bool a_fullscreen, int a_preferredRefreshRate)
        {
            s_width = a_width;
            s_height = a_height;
            s_fullScreen = a_fullscreen;
            s_refreshRate = a_preferredRefreshRate > 0 ? a_preferredRefreshRate : s_displayMode.refreshRate;
        }
    }
}
