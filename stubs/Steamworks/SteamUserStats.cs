// Stand-in for Steamworks' SteamUserStats: achievements kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks.Data;

namespace Steamworks
{
    public static partial class SteamUserStats
    {
        // The app's achievements, in file order; the file (one "Name=0|1" a line) defines them.
        static List<KeyValuePair<string, bool>> achievements;

        static string FilePath => Path.Combine(UnityEngine.Application.persistentDataPath, "Steam", "achievements.txt");

        public static IEnumerable<Achievement> Achievements
        {
            get
            {
                if (achievements == null) RequestCurrentStats();
                return achievements.Select(a => new Achievement(a.Key)).ToList();
            }
        }

        public static bool RequestCurrentStats()
        {
            achievements = new List<KeyValuePair<string, bool>>();
            if (File.Exists(FilePath))
            {
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int eq = line.LastIndexOf('=');
                    if (eq > 0) achievements.Add(new KeyValuePair<string, bool>(line.Substring(0, eq), line.Substring(eq + 1).Trim() == "1"));
                }
            }
            return true;
        }

        public static bool StoreStats()
        {
            if (achievements == null) return false;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, achievements.Select(a => a.Key + "=" + (a.Value ? "1" : "0")));
            return true;
        }

        internal static bool GetState(string name)
        {
            if (achievements == null) RequestCurrentStats();
            return achievements.Any(a => a.Key == name && a.Value);
        }

        /// <summary>
        /// Sets the flag only in memory, and Achievement.Trigger here never calls StoreStats,
        /// unlike Facepunch's Trigger, which stores by default; RequestCurrentStats rereads the
        /// file and drops unlocks that were not stored.
        /// </summary>
        internal static bool Unlock(string name)
        {
            if (achievements == null) RequestCurrentStats();
            int i = achievements.FindIndex(a => a.Key == name);
            if (i < 0) return false;
            achievements[i] = new KeyValuePair<string, bool>(name, true);
            return true;
        }
    }
}
