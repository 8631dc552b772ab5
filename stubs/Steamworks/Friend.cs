// Stand-in for Steamworks' Friend: a Steam user as a Workshop item names its owner.
namespace Steamworks
{
    public partial struct Friend
    {
        internal readonly ulong Id;
        internal readonly string Name;

        internal Friend(ulong id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString() => Name + " (" + Id + ")";
    }
}
