// Stand-in for UnityEngine.QualitySettings and Physics: settings that keep the values set.
namespace UnityEngine
{
    public static partial class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }
    }

    public static partial class Physics
    {
        public static bool autoSimulation { get; set; } = true;
    }
}
