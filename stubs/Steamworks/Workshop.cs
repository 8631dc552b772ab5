// Stand-in for the Steam Workshop's storage: a folder under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Steamworks
{
    // One published item as the Workshop keeps it: details.json beside its content folder and preview.
    internal class WorkshopRecord
    {
        public ulong Id { get; set; }
        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public List<string> Tags { get; set; } = new List<string>();
        public ulong OwnerId { get; set; }
        public string OwnerName { get; set; } = "";
        public bool Public { get; set; }
        public string Preview { get; set; }
        public DateTime Updated { get; set; }
        public float Score { get; set; }
        public List<ulong> Subscribers { get; set; } = new List<ulong>();
    }

    internal static class Workshop
    {
        internal static readonly object Gate = new object();

        static string Root => Path.Combine(UnityEngine.Application.persistentDataPath, "Workshop");
        internal static string ItemFolder(ulong id) => Path.Combine(Root, "items", id.ToString());
        internal static string ContentFolder(ulong id) => Path.Combine(ItemFolder(id), "content");
        // Where a downloaded item is installed, as Steam's workshop/content/<app>/<item>.
        internal static string InstallFolder(ulong id) => Path.Combine(Root, "content", SteamClient.AppId.ToString(), id.ToString());

        internal static WorkshopRecord Read(ulong id)
        {
            string file = Path.Combine(ItemFolder(id), "details.json");
            return File.Exists(file) ? JsonSerializer.Deserialize<WorkshopRecord>(File.ReadAllText(file)) : null;
        }

        internal static void Write(WorkshopRecord record)
        {
            Directory.CreateDirectory(ItemFolder(record.Id));
            File.WriteAllText(Path.Combine(ItemFolder(record.Id), "details.json"), JsonSerializer.Serialize(record));
        }

        internal static List<WorkshopRecord> All()
        {
            string items = Path.Combine(Root, "items");
            if (!Directory.Exists(items)) return new List<WorkshopRecord>();
            return Directory.GetDirectories(items)
                .Select(d => ulong.TryParse(Path.GetFileName(d), out ulong id) ? Read(id) : null)
                .Where(r => r != null).ToList();
        }

        internal static ulong NewId() => All().Select(r => r.Id).DefaultIfEmpty(0UL).Max() + 1;

        // Replaces the folder 'to' with a copy of the folder 'from'.
        internal static void CopyFolder(string from, string to)
        {
            if (Directory.Exists(to)) Directory.Delete(to, true);
            Directory.CreateDirectory(to);
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(Path.Combine(to, Path.GetRelativePath(from, dir)));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, Path.Combine(to, Path.GetRelativePath(from, file)));
        }
    }
}
