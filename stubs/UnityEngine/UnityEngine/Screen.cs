// Stand-in for UnityEngine.Screen and Resolution: a window of a fixed size that keeps what it is set to.
namespace UnityEngine
{
    public static partial class Screen
    {
        static Resolution current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static int width
        {
            get { return current.width; }
        }

        public static int height
        {
            get { return current.height; }
        }

        public static bool fullScreen { get; set; } = true;

        public static Resolution currentResolution
        {
            get { return current; }
        }

        public static Resolution[] resolutions
        {
            get
            {
                // Always these two sizes, unlike Unity, which lists the display's supported modes.
                return new Resolution[] {
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size holds at once, while Unity switches resolution only when the current
            // frame ends.
            current = new Resolution { width = width, height = height, refreshRate = current.refreshRate };
            fullScreen = fullscreen;
        }
    }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }
}
