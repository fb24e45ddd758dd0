// Test hooks for the Steamworks.NET stand-in (not part of Steamworks). Only tests call these;
// no src/ or host/ code may call them.
using Steamworks;

namespace StandIn
{
    /// <summary>TEST ONLY. Controls the in-memory Steam of the Steamworks stand-in.</summary>
    public static class SteamTestHooks
    {
        /// <summary>Makes SteamAPI.Init()/IsSteamRunning() answer the given value from now on.</summary>
        public static void SetInitialized(bool initialized)
        {
            SteamBackend.Initialized = initialized;
        }

        /// <summary>Forgets the run: not initialised, no boards, achievements, names, posted callbacks or pending call results (registered Callback objects stay).</summary>
        public static void Reset()
        {
            SteamBackend.Reset();
        }

        /// <summary>The local user's id (account 0), as SteamUser.GetSteamID() gives it.</summary>
        public static ulong LocalSteamId
        {
            get { return SteamBackend.LocalSteamId; }
        }

        /// <summary>Puts (or replaces) a user's score on a board, creating the board (descending) if needed.</summary>
        public static void SetLeaderboardScore(string leaderboardName, ulong steamId, int score)
        {
            SteamBackend.AddScore(leaderboardName, steamId, score);
        }

        public static void SetPersonaName(ulong steamId, string name)
        {
            SteamBackend.SetPersonaName(steamId, name);
        }
    }
}
