// Stand-in for Steamworks.NET (the C# wrapper around Valve's steam_api native library).
// This is a stand-in, not the real library: there is no Steam client on this machine, so every
// call answers the way Steamworks does when Steam is absent, and the game carries on without it.
namespace Steamworks
{
    /// <summary>
    /// A Steam application (or DLC) id.
    /// </summary>
    public struct AppId_t
    {
        public readonly uint Value;

        public AppId_t(uint value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    /// <summary>
    /// Connection to the Steam client. With no client present the connection never opens.
    /// </summary>
    public static class SteamAPI
    {
        /// <summary>
        /// Tries to connect to a running Steam client. There is none, so this answers false and
        /// the caller treats the game as not running through Steam.
        /// </summary>
        public static bool Init()
        {
            return false;
        }

        /// <summary>
        /// Pumps Steam's queued callbacks. Nothing is ever queued without a client.
        /// </summary>
        public static void RunCallbacks()
        {
        }

        /// <summary>
        /// Closes the connection. There is none to close.
        /// </summary>
        public static void Shutdown()
        {
        }

        /// <summary>
        /// Asks whether the game must be relaunched through the Steam client. No client can
        /// relaunch it, so this answers false: the current process carries on.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t appId)
        {
            return false;
        }
    }

    /// <summary>
    /// Steam utility queries.
    /// </summary>
    public static class SteamUtils
    {
        /// <summary>
        /// Without a Steam client there is no Steam Deck session to detect.
        /// </summary>
        public static bool IsSteamRunningOnSteamDeck()
        {
            return false;
        }
    }

    /// <summary>
    /// Ownership and installation queries for the app and its DLC.
    /// </summary>
    public static class SteamApps
    {
        /// <summary>
        /// DLC is delivered through the Steam client; without one no DLC is installed.
        /// </summary>
        public static bool BIsDlcInstalled(AppId_t appId)
        {
            return false;
        }
    }
}
