// Stand-in for UnityEngine.Application: the platform (the Linux player), the data folder, Quit, URLs.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Application
    {
        internal static string persistentDataFolder;   // set by the host or a test
        internal static bool quitRequested;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = persistentDataFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Assembly-CSharp");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            quitRequested = true;
        }

        // No browser here: the address is logged.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        PS4 = 25,
        XboxOne = 27,
        Switch = 32
    }
}
