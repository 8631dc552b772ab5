// Stand-in for Steamworks.Ugc.Item: a Workshop item, subscribed and downloaded from the Workshop folder.
using System;
using System.IO;
using Steamworks.Data;

namespace Steamworks.Ugc
{
    public partial struct Item
    {
        public PublishedFileId Id { get; }
        public string Title { get; }
        public string Description { get; }
        public Friend Owner { get; }
        public float Score { get; }
        public ulong NumUniqueSubscriptions { get; }
        public string PreviewImageUrl { get; }

        internal Item(WorkshopRecord r)
        {
            Id = new PublishedFileId { Value = r.Id };
            Title = r.Title;
            Description = r.Description;
            Owner = new Friend(r.OwnerId, r.OwnerName);
            Score = r.Score;
            NumUniqueSubscriptions = (ulong)r.Subscribers.Count;
            PreviewImageUrl = r.Preview == null ? "" : new Uri(Path.GetFullPath(Path.Combine(Workshop.ItemFolder(r.Id), r.Preview))).AbsoluteUri;
        }

        // The folder the item is installed in, or null until it is downloaded.
        public string Directory => System.IO.Directory.Exists(Workshop.InstallFolder(Id.Value)) ? Workshop.InstallFolder(Id.Value) : null;

        public bool Subscribe()
        {
            lock (Workshop.Gate)
            {
                WorkshopRecord r = Workshop.Read(Id.Value);
                if (r == null) return false;
                if (!r.Subscribers.Contains(SteamClient.User.Id)) r.Subscribers.Add(SteamClient.User.Id);
                Workshop.Write(r);
                return true;
            }
        }

        public bool Download()
        {
            lock (Workshop.Gate)
            {
                if (Workshop.Read(Id.Value) == null || !System.IO.Directory.Exists(Workshop.ContentFolder(Id.Value))) return false;
                // Copies the content at once before returning, where Facepunch's Download only
                // asks Steam to start downloading.
                Workshop.CopyFolder(Workshop.ContentFolder(Id.Value), Workshop.InstallFolder(Id.Value));
                return true;
            }
        }
    }
}
