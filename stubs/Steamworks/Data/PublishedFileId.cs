// Stand-in for Steamworks.Data.PublishedFileId: a Workshop item's id.
namespace Steamworks.Data
{
    public partial struct PublishedFileId
    {
        public ulong Value;

        public override string ToString() => Value.ToString();
    }
}
