// Stand-in for Steamworks.NET: the in-memory "Steam" behind the static API classes (internal only).
// No Steam client runs here. Stats, achievements, leaderboards and persona names are kept in memory
// for the run; call results are computed when the call is made and delivered by SteamAPI.RunCallbacks().
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    internal static class SteamBackend
    {
        /// <summary>Individual account 0 in the public universe (universe 1, type 1, instance 1).</summary>
        internal const ulong LocalSteamId = 76561197960265728UL;

        /// <summary>
        /// Apart from SteamAPI.Init and IsSteamRunning, only SetAchievement reads this flag. Stats
        /// requests, leaderboard calls and RunCallbacks all run while it is false, whereas
        /// Steamworks.NET throws on such calls before SteamAPI.Init has succeeded.
        /// </summary>
        internal static bool Initialized;

        private static readonly object s_Lock = new object();
        private static ulong s_NextHandle = 1;
        private static uint? s_AppId;

        private sealed class ReadyResult
        {
            public object Payload;
            public bool IOFailure;
        }

        private sealed class Board
        {
            public ulong Handle;
            public string Name;
            public ELeaderboardSortMethod Sort;
            public readonly Dictionary<ulong, int> Scores = new Dictionary<ulong, int>();
        }

        private static readonly Dictionary<ulong, ReadyResult> s_Ready = new Dictionary<ulong, ReadyResult>();
        private static readonly List<CallResult> s_Pending = new List<CallResult>();
        private static readonly List<object> s_PostedCallbacks = new List<object>();
        private static readonly List<Callback> s_Callbacks = new List<Callback>();
        private static readonly Dictionary<string, Board> s_BoardsByName = new Dictionary<string, Board>();
        private static readonly Dictionary<ulong, Board> s_BoardsByHandle = new Dictionary<ulong, Board>();
        private static readonly Dictionary<ulong, List<LeaderboardEntry_t>> s_Downloads = new Dictionary<ulong, List<LeaderboardEntry_t>>();
        private static readonly Dictionary<string, bool> s_Achievements = new Dictionary<string, bool>();
        private static readonly Dictionary<ulong, string> s_PersonaNames = new Dictionary<ulong, string>();

        internal static void Reset()
        {
            lock (s_Lock)
            {
                Initialized = false;
                s_Ready.Clear();
                s_Pending.Clear();
                s_PostedCallbacks.Clear();
                s_BoardsByName.Clear();
                s_BoardsByHandle.Clear();
                s_Downloads.Clear();
                s_Achievements.Clear();
                s_PersonaNames.Clear();
            }
        }

        internal static uint AppId
        {
            get
            {
                if (s_AppId == null)
                {
                    uint id = 0;
                    try
                    {
                        string file = Path.Combine(AppContext.BaseDirectory, "steam_appid.txt");
                        if (File.Exists(file))
                        {
                            uint.TryParse(File.ReadAllText(file).Trim(), out id);
                        }
                    }
                    catch (Exception)
                    {
                        id = 0;
                    }
                    s_AppId = id;
                }
                return s_AppId.Value;
            }
        }

        // ---- call results / callbacks ----

        private static SteamAPICall_t Answer(object payload, bool ioFailure = false)
        {
            lock (s_Lock)
            {
                ulong id = s_NextHandle++;
                s_Ready[id] = new ReadyResult { Payload = payload, IOFailure = ioFailure };
                return new SteamAPICall_t(id);
            }
        }

        internal static void Post(object payload)
        {
            lock (s_Lock)
            {
                s_PostedCallbacks.Add(payload);
            }
        }

        internal static bool TryTakeCallResult(SteamAPICall_t call, out object payload, out bool ioFailure)
        {
            lock (s_Lock)
            {
                ReadyResult ready;
                if (s_Ready.TryGetValue(call.m_SteamAPICall, out ready))
                {
                    s_Ready.Remove(call.m_SteamAPICall);
                    payload = ready.Payload;
                    ioFailure = ready.IOFailure;
                    return true;
                }
            }
            payload = null;
            ioFailure = false;
            return false;
        }

        internal static void AddPendingCallResult(CallResult result)
        {
            lock (s_Lock)
            {
                if (!s_Pending.Contains(result))
                {
                    s_Pending.Add(result);
                }
            }
        }

        internal static void RemovePendingCallResult(CallResult result)
        {
            lock (s_Lock)
            {
                s_Pending.Remove(result);
            }
        }

        internal static void RegisterCallback(Callback callback)
        {
            lock (s_Lock)
            {
                s_Callbacks.Add(callback);
            }
        }

        internal static void UnregisterCallback(Callback callback)
        {
            lock (s_Lock)
            {
                s_Callbacks.Remove(callback);
            }
        }

        /// <summary>Delivers what was posted and answered before this call; anything those handlers start waits for the next call.</summary>
        internal static void RunCallbacks()
        {
            object[] posted;
            Callback[] callbacks;
            CallResult[] pending;
            lock (s_Lock)
            {
                posted = s_PostedCallbacks.ToArray();
                s_PostedCallbacks.Clear();
                callbacks = s_Callbacks.ToArray();
                pending = s_Pending.ToArray();
            }
            foreach (object payload in posted)
            {
                foreach (Callback callback in callbacks)
                {
                    callback.Dispatch(payload);
                }
            }
            foreach (CallResult result in pending)
            {
                bool done = result.TryDispatch();
                if (done)
                {
                    RemovePendingCallResult(result);
                }
            }
        }

        // ---- user stats / achievements ----

        internal static bool RequestCurrentStats()
        {
            // This posts a k_EResultOK answer for the fixed local user even when Initialized is
            // false, whereas Steam answers false when no user is logged on.
            Post(new UserStatsReceived_t
            {
                m_nGameID = AppId,
                m_eResult = EResult.k_EResultOK,
                m_steamIDUser = new CSteamID(LocalSteamId),
            });
            return true;
        }

        internal static bool GetAchievement(string name, out bool achieved)
        {
            lock (s_Lock)
            {
                bool value;
                achieved = name != null && s_Achievements.TryGetValue(name, out value) && value;
            }
            // Any non-null name answers true here, even one never set (reported as not achieved).
            // Steam answers false for a name the app does not define, or before the user's stats
            // have arrived.
            return name != null;
        }

        /// <summary>Refused (false) while Steam is not running, as Steam refuses it before the user's stats arrive.</summary>
        internal static bool SetAchievement(string name, bool achieved)
        {
            if (name == null || !Initialized)
            {
                return false;
            }
            lock (s_Lock)
            {
                s_Achievements[name] = achieved;
            }
            return true;
        }

        // ---- leaderboards ----

        internal static SteamAPICall_t FindOrCreateLeaderboard(string name, ELeaderboardSortMethod sort)
        {
            if (string.IsNullOrEmpty(name))
            {
                return Answer(new LeaderboardFindResult_t { m_bLeaderboardFound = 0 });
            }
            Board board = GetOrCreateBoard(name, sort);
            return Answer(new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t(board.Handle),
                m_bLeaderboardFound = 1,
            });
        }

        internal static void AddScore(string boardName, ulong steamId, int score)
        {
            Board board = GetOrCreateBoard(boardName, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending);
            lock (s_Lock)
            {
                board.Scores[steamId] = score;
            }
        }

        private static Board GetOrCreateBoard(string name, ELeaderboardSortMethod sort)
        {
            lock (s_Lock)
            {
                Board board;
                if (!s_BoardsByName.TryGetValue(name, out board))
                {
                    board = new Board { Handle = s_NextHandle++, Name = name, Sort = sort };
                    s_BoardsByName[name] = board;
                    s_BoardsByHandle[board.Handle] = board;
                }
                return board;
            }
        }

        /// <summary>All entries of a board, ranked 1..n (best first by the board's sort method).</summary>
        private static List<LeaderboardEntry_t> Ranked(Board board)
        {
            var list = new List<LeaderboardEntry_t>();
            foreach (KeyValuePair<ulong, int> pair in board.Scores)
            {
                list.Add(new LeaderboardEntry_t { m_steamIDUser = new CSteamID(pair.Key), m_nScore = pair.Value });
            }
            bool ascending = board.Sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending;
            list.Sort((a, b) =>
            {
                int c = ascending ? a.m_nScore.CompareTo(b.m_nScore) : b.m_nScore.CompareTo(a.m_nScore);
                return c != 0 ? c : a.m_steamIDUser.m_SteamID.CompareTo(b.m_steamIDUser.m_SteamID);
            });
            for (int i = 0; i < list.Count; i++)
            {
                LeaderboardEntry_t e = list[i];
                e.m_nGlobalRank = i + 1;
                list[i] = e;
            }
            return list;
        }

        private static SteamAPICall_t AnswerDownload(SteamLeaderboard_t handle, List<LeaderboardEntry_t> entries)
        {
            ulong entriesHandle;
            lock (s_Lock)
            {
                entriesHandle = s_NextHandle++;
                s_Downloads[entriesHandle] = entries;
            }
            return Answer(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = handle,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(entriesHandle),
                m_cEntryCount = entries.Count,
            });
        }

        internal static SteamAPICall_t DownloadEntries(SteamLeaderboard_t handle, ELeaderboardDataRequest request, int rangeStart, int rangeEnd)
        {
            Board board;
            lock (s_Lock)
            {
                if (!s_BoardsByHandle.TryGetValue(handle.m_SteamLeaderboard, out board))
                {
                    return Answer(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = handle }, true);
                }
            }
            List<LeaderboardEntry_t> ranked = Ranked(board);
            var result = new List<LeaderboardEntry_t>();
            foreach (LeaderboardEntry_t entry in ranked)
            {
                if (request == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends)
                {
                    // The only friend of the local user is the local user.
                    if (entry.m_steamIDUser.m_SteamID == LocalSteamId)
                    {
                        result.Add(entry);
                    }
                }
                else if (entry.m_nGlobalRank >= rangeStart && entry.m_nGlobalRank <= rangeEnd)
                {
                    result.Add(entry);
                }
            }
            return AnswerDownload(handle, result);
        }

        internal static SteamAPICall_t DownloadEntriesForUsers(SteamLeaderboard_t handle, CSteamID[] users, int count)
        {
            Board board;
            lock (s_Lock)
            {
                if (!s_BoardsByHandle.TryGetValue(handle.m_SteamLeaderboard, out board))
                {
                    return Answer(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = handle }, true);
                }
            }
            var wanted = new HashSet<ulong>();
            for (int i = 0; users != null && i < users.Length && i < count; i++)
            {
                wanted.Add(users[i].m_SteamID);
            }
            var result = new List<LeaderboardEntry_t>();
            foreach (LeaderboardEntry_t entry in Ranked(board))
            {
                if (wanted.Contains(entry.m_steamIDUser.m_SteamID))
                {
                    result.Add(entry);
                }
            }
            return AnswerDownload(handle, result);
        }

        internal static bool GetDownloadedEntry(SteamLeaderboardEntries_t entries, int index, out LeaderboardEntry_t entry)
        {
            lock (s_Lock)
            {
                List<LeaderboardEntry_t> list;
                if (s_Downloads.TryGetValue(entries.m_SteamLeaderboardEntries, out list) && index >= 0 && index < list.Count)
                {
                    entry = list[index];
                    return true;
                }
            }
            entry = default(LeaderboardEntry_t);
            return false;
        }

        internal static SteamAPICall_t UploadScore(SteamLeaderboard_t handle, ELeaderboardUploadScoreMethod method, int score)
        {
            Board board;
            lock (s_Lock)
            {
                if (!s_BoardsByHandle.TryGetValue(handle.m_SteamLeaderboard, out board))
                {
                    return Answer(new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = handle, m_nScore = score }, true);
                }
            }
            int previousRank = RankOf(board, LocalSteamId);
            bool changed;
            lock (s_Lock)
            {
                int old;
                bool had = board.Scores.TryGetValue(LocalSteamId, out old);
                bool ascending = board.Sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending;
                bool better = !had || (ascending ? score < old : score > old);
                changed = method == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate ? (!had || old != score) : better;
                if (changed)
                {
                    board.Scores[LocalSteamId] = score;
                }
            }
            return Answer(new LeaderboardScoreUploaded_t
            {
                m_bSuccess = 1,
                m_hSteamLeaderboard = handle,
                m_nScore = score,
                m_bScoreChanged = (byte)(changed ? 1 : 0),
                m_nGlobalRankNew = RankOf(board, LocalSteamId),
                m_nGlobalRankPrevious = previousRank,
            });
        }

        private static int RankOf(Board board, ulong steamId)
        {
            foreach (LeaderboardEntry_t entry in Ranked(board))
            {
                if (entry.m_steamIDUser.m_SteamID == steamId)
                {
                    return entry.m_nGlobalRank;
                }
            }
            return 0;
        }

        // ---- friends ----

        internal static void SetPersonaName(ulong steamId, string name)
        {
            lock (s_Lock)
            {
                s_PersonaNames[steamId] = name;
            }
        }

        internal static string GetPersonaName(ulong steamId)
        {
            lock (s_Lock)
            {
                string name;
                if (s_PersonaNames.TryGetValue(steamId, out name))
                {
                    return name;
                }
            }
            // The local id falls back to the fixed name "Player" unless SetPersonaName gave it
            // one, whereas Steam reports the signed-in user's own persona name.
            return steamId == LocalSteamId ? "Player" : "[unknown]";
        }
    }
}
