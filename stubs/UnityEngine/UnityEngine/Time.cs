// Stand-in for UnityEngine.Time: the clock, advanced by the host's frames.
namespace UnityEngine
{
    public static partial class Time
    {
        internal static float frameTime = 1f / 60f;   // seconds per frame of the host
        internal static float now;
        internal static int frameCount;

        public static float time
        {
            get { return now; }
        }

        public static float deltaTime
        {
            get { return frameTime; }
        }

        internal static void Advance()
        {
            frameCount++;
            now += frameTime;
        }
    }
}
