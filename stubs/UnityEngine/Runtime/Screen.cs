// Stand-in for the Unity engine: Screen, Resolution, QualitySettings, Cursor and CursorMode. There is no
// window: the screen is a size (1920x1080 at 60 Hz unless set) that SetResolution changes; the cursor image is kept.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;
        private static int s_RefreshRate = 60;
        private static bool s_FullScreen = true;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static bool fullScreen
        {
            get { return s_FullScreen; }
            set { s_FullScreen = value; }
        }

        /// <summary>
        /// This stub always reports the screen's own size; in Unity, when the player runs in a
        /// window, this gives the desktop resolution instead.
        /// </summary>
        public static Resolution currentResolution
        {
            get
            {
                Resolution resolution = new Resolution();
                resolution.width = s_Width;
                resolution.height = s_Height;
                resolution.refreshRate = s_RefreshRate;
                return resolution;
            }
        }

        /// <summary>The modes the display offers: here only the current one.</summary>
        public static Resolution[] resolutions
        {
            get { return new Resolution[] { currentResolution }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // This stub applies the change at once, unlike Unity, where the switch happens only
            // when the current frame has finished.
            if (width > 0 && height > 0)
            {
                s_Width = width;
                s_Height = height;
            }
            if (preferredRefreshRate > 0)
            {
                s_RefreshRate = preferredRefreshRate;
            }
            s_FullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        private static int s_QualityLevel;

        public static int vSyncCount { get; set; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_QualityLevel = index;
        }
    }

    public enum CursorMode
    {
        Auto = 0
    }

    public static class Cursor
    {
        internal static Texture2D s_Texture;
        internal static Vector2 s_Hotspot;

        /// <summary>Keeps the cursor image; nothing is drawn.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            s_Texture = texture;
            s_Hotspot = hotspot;
        }
    }
}
