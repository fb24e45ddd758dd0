// Stand-in for Steamworks.NET (handle/id structs and enums). Holds only what src/ calls.
using System;

namespace Steamworks
{
    /// <summary>
    /// Unlike Steamworks.NET, these id structs define no == or != operators and no uint
    /// conversions, so compare with Equals.
    /// </summary>
    public struct AppId_t : IEquatable<AppId_t>
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
        public override bool Equals(object obj) { return obj is AppId_t other && Equals(other); }
        public override int GetHashCode() { return m_AppId.GetHashCode(); }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct AccountID_t : IEquatable<AccountID_t>
    {
        public uint m_AccountID;

        public AccountID_t(uint value)
        {
            m_AccountID = value;
        }

        public bool Equals(AccountID_t other) { return m_AccountID == other.m_AccountID; }
        public override bool Equals(object obj) { return obj is AccountID_t other && Equals(other); }
        public override int GetHashCode() { return m_AccountID.GetHashCode(); }
        public override string ToString() { return m_AccountID.ToString(); }
    }

    /// <summary>A 64-bit Steam id; the low 32 bits are the account id.</summary>
    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public AccountID_t GetAccountID()
        {
            return new AccountID_t((uint)(m_SteamID & 0xFFFFFFFFUL));
        }

        public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
        public static bool operator !=(CSteamID x, CSteamID y) { return x.m_SteamID != y.m_SteamID; }
        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object obj) { return obj is CSteamID other && Equals(other); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    /// <summary>A game id; for a plain app it is the app id.</summary>
    public struct CGameID : IEquatable<CGameID>
    {
        private ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID that) { return that.m_GameID; }
        public bool Equals(CGameID other) { return m_GameID == other.m_GameID; }
        public override bool Equals(object obj) { return obj is CGameID other && Equals(other); }
        public override int GetHashCode() { return m_GameID.GetHashCode(); }
        public override string ToString() { return m_GameID.ToString(); }
    }

    public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public bool Equals(SteamAPICall_t other) { return m_SteamAPICall == other.m_SteamAPICall; }
        public override bool Equals(object obj) { return obj is SteamAPICall_t other && Equals(other); }
        public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
        public override string ToString() { return m_SteamAPICall.ToString(); }
    }

    public struct SteamLeaderboard_t : IEquatable<SteamLeaderboard_t>
    {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value)
        {
            m_SteamLeaderboard = value;
        }

        public bool Equals(SteamLeaderboard_t other) { return m_SteamLeaderboard == other.m_SteamLeaderboard; }
        public override bool Equals(object obj) { return obj is SteamLeaderboard_t other && Equals(other); }
        public override int GetHashCode() { return m_SteamLeaderboard.GetHashCode(); }
        public override string ToString() { return m_SteamLeaderboard.ToString(); }
    }

    public struct SteamLeaderboardEntries_t : IEquatable<SteamLeaderboardEntries_t>
    {
        public ulong m_SteamLeaderboardEntries;

        public SteamLeaderboardEntries_t(ulong value)
        {
            m_SteamLeaderboardEntries = value;
        }

        public bool Equals(SteamLeaderboardEntries_t other) { return m_SteamLeaderboardEntries == other.m_SteamLeaderboardEntries; }
        public override bool Equals(object obj) { return obj is SteamLeaderboardEntries_t other && Equals(other); }
        public override int GetHashCode() { return m_SteamLeaderboardEntries.GetHashCode(); }
        public override string ToString() { return m_SteamLeaderboardEntries.ToString(); }
    }

    /// <summary>
    /// Steamworks.NET defines many more results; any other value has no name here.
    /// </summary>
    public enum EResult
    {
        k_EResultNone = 0,
        k_EResultOK = 1,
        k_EResultFail = 2,
    }

    /// <summary>
    /// Steamworks.NET also has GlobalAroundUser (1) and Users (3), which this stub lacks.
    /// </summary>
    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
        k_ELeaderboardDataRequestFriends = 2,
    }

    public enum ELeaderboardSortMethod
    {
        k_ELeaderboardSortMethodNone = 0,
        k_ELeaderboardSortMethodAscending = 1,
        k_ELeaderboardSortMethodDescending = 2,
    }

    public enum ELeaderboardDisplayType
    {
        k_ELeaderboardDisplayTypeNone = 0,
        k_ELeaderboardDisplayTypeNumeric = 1,
        k_ELeaderboardDisplayTypeTimeSeconds = 2,
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodNone = 0,
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
        k_ELeaderboardUploadScoreMethodForceUpdate = 2,
    }
}
