// Stand-in for Steamworks.Ugc.Editor: publishes or updates an item in the Workshop folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks.Ugc
{
    public partial struct Editor
    {
        PublishedFileId? fileId;
        string title;
        string description;
        List<string> tags;
        string contentFolder;
        string previewFile;
        bool? isPublic;

        public Editor(PublishedFileId fileId) : this()
        {
            this.fileId = fileId;
        }

        public static Editor NewCommunityFile => new Editor();

        public Editor WithTitle(string t) { title = t; return this; }
        public Editor WithDescription(string t) { description = t; return this; }
        public Editor WithTag(string tag) { tags = new List<string>(tags ?? new List<string>()) { tag }; return this; }
        public Editor WithContent(string folderName) { contentFolder = folderName; return this; }
        public Editor WithPreviewFile(string path) { previewFile = path; return this; }
        public Editor WithPublicVisibility() { isPublic = true; return this; }

        /// <summary>
        /// Takes no progress argument, unlike Facepunch's SubmitAsync(IProgress&lt;float&gt;), and
        /// runs the whole submit on a thread-pool task.
        /// </summary>
        public Task<PublishResult> SubmitAsync()
        {
            Editor e = this;
            return Task.Run(() => e.Submit());
        }

        PublishResult Submit()
        {
            lock (Workshop.Gate)
            {
                // As Steam does, an item is not changed when its content or preview cannot be read.
                if (contentFolder != null && !Directory.Exists(contentFolder)) return new PublishResult(false);
                if (previewFile != null && !File.Exists(previewFile)) return new PublishResult(false);

                WorkshopRecord record;
                if (fileId.HasValue)
                {
                    record = Workshop.Read(fileId.Value.Value);
                    if (record == null) return new PublishResult(false);
                }
                else
                {
                    record = new WorkshopRecord { Id = Workshop.NewId(), OwnerId = SteamClient.User.Id, OwnerName = SteamClient.User.Name };
                }

                if (title != null) record.Title = title;
                if (description != null) record.Description = description;
                if (tags != null) record.Tags = tags;
                if (isPublic.HasValue) record.Public = isPublic.Value;
                if (contentFolder != null) Workshop.CopyFolder(contentFolder, Workshop.ContentFolder(record.Id));
                if (previewFile != null)
                {
                    record.Preview = "preview" + Path.GetExtension(previewFile);
                    Directory.CreateDirectory(Workshop.ItemFolder(record.Id));
                    File.Copy(previewFile, Path.Combine(Workshop.ItemFolder(record.Id), record.Preview), true);
                }
                record.Updated = DateTime.UtcNow;
                Workshop.Write(record);
                return new PublishResult(true);
            }
        }
    }

    public partial struct PublishResult
    {
        /// <summary>
        /// Only success comes back: unlike Facepunch's PublishResult, there is no FileId or Result,
        /// so a new item's id from Workshop.NewId is not returned.
        /// </summary>
        public bool Success { get; }
        // The stand-in's user has accepted the Workshop agreement.
        public bool NeedsWorkshopAgreement => false;

        internal PublishResult(bool success)
        {
            Success = success;
        }
    }
}
