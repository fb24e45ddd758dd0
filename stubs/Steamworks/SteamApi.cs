// Stand-in for Steamworks.NET (static API classes). Holds only what src/ calls.
// No Steam client runs here: SteamAPI.Init() answers false unless a test called
// StandIn.SteamTestHooks.SetInitialized(true). Nothing throws when Steam is not running; the other
// calls are served from the in-memory SteamBackend.

namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init()
        {
            return SteamBackend.Initialized;
        }

        public static bool IsSteamRunning()
        {
            return SteamBackend.Initialized;
        }

        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return false;
        }

        /// <summary>Delivers posted callbacks and answered call results.</summary>
        public static void RunCallbacks()
        {
            SteamBackend.RunCallbacks();
        }

        public static void Shutdown()
        {
            SteamBackend.Initialized = false;
        }
    }

    public static class SteamUser
    {
        /// <summary>The local user: account id 0.</summary>
        public static CSteamID GetSteamID()
        {
            return new CSteamID(SteamBackend.LocalSteamId);
        }
    }

    public static class SteamUtils
    {
        /// <summary>From steam_appid.txt beside the binaries when present, else 0.</summary>
        public static AppId_t GetAppID()
        {
            return new AppId_t(SteamBackend.AppId);
        }
    }

    public static class SteamFriends
    {
        /// <summary>Answers false: every name is already known here.</summary>
        public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly)
        {
            return false;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return SteamBackend.GetPersonaName(steamIDFriend.m_SteamID);
        }
    }

    public static class SteamUserStats
    {
        /// <summary>Posts UserStatsReceived_t (k_EResultOK) for the next SteamAPI.RunCallbacks().</summary>
        public static bool RequestCurrentStats()
        {
            return SteamBackend.RequestCurrentStats();
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            return SteamBackend.GetAchievement(pchName, out pbAchieved);
        }

        public static bool SetAchievement(string pchName)
        {
            return SteamBackend.SetAchievement(pchName, true);
        }

        public static bool ClearAchievement(string pchName)
        {
            return SteamBackend.SetAchievement(pchName, false);
        }

        public static bool StoreStats()
        {
            return true;
        }

        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            return SteamBackend.FindOrCreateLeaderboard(pchLeaderboardName, eLeaderboardSortMethod);
        }

        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            return SteamBackend.DownloadEntries(hSteamLeaderboard, eLeaderboardDataRequest, nRangeStart, nRangeEnd);
        }

        public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t hSteamLeaderboard, CSteamID[] prgUsers, int cUsers)
        {
            return SteamBackend.DownloadEntriesForUsers(hSteamLeaderboard, prgUsers, cUsers);
        }

        /// <summary>An index outside the download answers false with a default entry (m_SteamID 0).</summary>
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            return SteamBackend.GetDownloadedEntry(hSteamLeaderboardEntries, index, out pLeaderboardEntry);
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            return SteamBackend.UploadScore(hSteamLeaderboard, eLeaderboardUploadScoreMethod, nScore);
        }
    }
}
