// Stand-in for Steamworks.Data.Achievement: one of the app's achievements.
namespace Steamworks.Data
{
    public partial struct Achievement
    {
        public string Name { get; }
        public bool State => SteamUserStats.GetState(Name);

        internal Achievement(string name)
        {
            Name = name;
        }

        public bool Trigger() => SteamUserStats.Unlock(Name);
    }
}
