// Stand-in for Steamworks' SteamClient: a local client that starts without Steam.
namespace Steamworks
{
    public static partial class SteamClient
    {
        // The app's id: its downloaded Workshop items are installed under it.
        internal static uint AppId;

        // The one user of this stand-in client: owner of what it publishes.
        internal static readonly Friend User = new Friend(1, System.Environment.UserName);

        public static void Init(uint appid)
        {
            AppId = appid;
        }

        // Nothing is held open between calls: the Workshop and achievements are files.
        public static void Shutdown() { }
    }
}
