using Steamworks;

namespace MonoProtoFramework
{
	/// <summary>
	/// This file is the Steam connection, it handles the actual connection to Steam
	/// </summary>
	public static class SteamManager
	{
		/// <summary>
		/// The game's Steam app ID
		/// </summary>
		public const uint STEAM_APP_ID = 0u;
		/// <summary>
		/// The app ID for the preorder DLC
		/// </summary>
		public const uint PREORDER_DLC_ID = 0u;

		/// <summary>
		/// If the game itself can be detected as running through Steam
		/// </summary>
		public static bool IsSteamRunning { get; private set; }

		/// <summary>
		/// Tells us if the game is running on the SteamDeck
		/// </summary>
		public static bool IsSteamDeck { get; private set; }
		public static bool IsPreorderDLCInstalled { get; private set; }


		public static bool Initialise()
		{
			// Steam is only considered present when SteamAPI.Init succeeds. The other flags stay
			// false otherwise.
			if (SteamAPI.Init()) //If Steam successfully connects and sets up, we know this game is running through Steam
				IsSteamRunning = true;

			if (IsSteamRunning)
			{
				IsSteamDeck = SteamUtils.IsSteamRunningOnSteamDeck();
				// Device and DLC checks run once, at start-up only.
				IsPreorderDLCInstalled = SteamApps.BIsDlcInstalled(new AppId_t(PREORDER_DLC_ID));
			}

			return IsSteamRunning;
		}

		public static void Update()
		{
			// Callbacks are pumped only while connected. Calling into Steam after a failed Init is
			// skipped.
			if (IsSteamRunning)
				SteamAPI.RunCallbacks();
		}

		/// <summary>
		/// Shutdown fully
		/// </summary>
		public static void Shutdown()
		{
			// Shutdown is only paired with a successful Init.
			if (IsSteamRunning)
				SteamAPI.Shutdown();
		}
	}
}
