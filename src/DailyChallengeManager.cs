/*
 * Builds a daily challenge from network time and keeps that day's Steam leaderboard loaded,
 * alongside the saved player progress and settings. Network time is fetched once over UDP from the
 * first server that answers, and is then advanced with Unity's realtime clock. The whole-day count
 * of that time seeds the random pick of character, buff and debuff, and its year, month and day
 * name the leaderboard. LoadData and the MakeSure methods call RequestTime, then ReloadLeaderboard
 * finds the board and downloads its global and friend entries into shared fields that the
 * enumeration helpers read. CharacterData and GameData write and read themselves through Sync,
 * where the order of calls fixes the saved layout.
 */
using Steamworks;
using Swift;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Owns the cached network time, the current challenge and the downloaded leaderboard handles;
    /// all leaderboard work is asynchronous through Steam CallResults.
    /// </summary>
    public class DailyChallengeManager : Swift.Component
    {
        /// <summary>
        /// Estimates the current network time without touching the network, by adding the realtime
        /// elapsed since the last successful fetch. For example, if a fetch returned T when
        /// realtime was 100.0 and realtime is now 160.5, the result is T plus 60.5 seconds.
        /// </summary>
        public DateTime GetCurrentTime
        {
            get
            {
                // Before any successful RequestTime there is no reference point, so
                // default(DateTime) is returned; callers must check m_LastGetNetTime or use
                // RequestTime instead.
                if (!m_LastGetNetTime.HasValue)
                    return default(DateTime);
                var now = m_NetTime.AddSeconds(Time.realtimeSinceStartupAsDouble - m_LastGetNetTime.Value);
                return now;
            }
        }

        public int GlobalEntriesCount => m_GlobalSteamLeaderboardEntriesCount;

        public int GlobalRank => m_GlobalRank;

        public int FriendEntriesCount => m_FriendSteamLeaderboardEntriesCount;

        public int FriendRank => m_FriendRank;


        /// <summary>
        /// Time servers, tried in list order by RequestTime; the first one that answers wins.
        /// </summary>
        List<string> servers = new List<string>() { "time.windows.com", "ntp.aliyun.com", "time.google.com" };
        /// <summary>
        /// Shared buffer for the 48-byte time packet, used for both the request and the reply.
        /// </summary>
        byte[] m_NtpData = new byte[48];

        /// <summary>
        /// Network time captured at the moment recorded in m_LastGetNetTime; both are set together
        /// and only in RequestTime.
        /// </summary>
        DateTime m_NetTime;
        /// <summary>
        /// Realtime clock reading at the last successful fetch; null means no network time has been
        /// obtained yet.
        /// </summary>
        double? m_LastGetNetTime;

        DailyChallengeContent m_ChallengeContent;
        /// <summary>
        /// Time the current challenge was generated for; MakeSureLeaderboardUpToDate compares it
        /// with now to decide whether the board belongs to an earlier day.
        /// </summary>
        DateTime m_DataDate;

        int m_GlobalSteamLeaderboardEntriesCount;
        int m_GlobalRank;

        int m_FriendSteamLeaderboardEntriesCount;
        int m_FriendRank;

        CSteamID m_SteamID;

        /// <summary>
        /// Null until the first global download completes in ReloadLeaderboard;
        /// UploadLeaderboardScore and GetSelfGlobalRank read .Value from it.
        /// </summary>
        SteamLeaderboard_t? m_SteamLeaderboard;

        SteamLeaderboardEntries_t m_GlobalSteamLeaderboardEntries;
        SteamLeaderboardEntries_t m_FriendSteamLeaderboardEntries;

        /// <summary>
        /// Persona names of players seen in the global download, keyed by their 64-bit Steam ID;
        /// filled asynchronously by GetPlayerName.
        /// </summary>
        Dictionary<ulong, string> m_NickNameDic = new Dictionary<ulong, string>();

        public override void Init()
        {
            base.Init();

            m_SteamID = SteamUser.GetSteamID();
        }

        public bool IsGameUpToDate()
        {
            return true;
        }

        /// <summary>
        /// Draws the day's content from a generator seeded by GetDailyChallengeSeed, so every
        /// player gets the same result for the same day. The draws happen in a fixed order:
        /// character, then buff, then debuff. Reordering them or changing the CSV tables changes
        /// which values a given seed yields.
        /// </summary>
        public DailyChallengeContent RandomChallengeContent(DateTime time)
        {
            var random = new SRandom(GetDailyChallengeSeed(time));

            var cid = FC.GetRandom(CsvManager.Instance.GetCsvCharacters(), 1, random)[0].Key;

            var ccsv = CsvManager.Instance.GetCsvCharacter(cid);

            // Recording the date here is what marks the loaded leaderboard as belonging to this
            // day.
            m_DataDate = time;

            var c = new DailyChallengeContent
            {
                DateTime = time,
                CharacterID = cid,
                Buff = FC.GetRamdomElemWithFilter(CsvManager.Instance.GetCsvCharacterSkillDic, 1, kv =>
                {
                    var skill = kv.Value;
                    if (string.IsNullOrEmpty(skill.func_name)) return false;
                    if (!skill.is_daily) return false;
                    if (skill.skill_type != EnumCharacterType.Buff) return false;
                    if (FC.Contains(skill.filter_character, cid)) return false;
                    if (FC.Contains(ccsv.TalentSkills, skill.id)) return false;
                    return true;
                }, random)[0].Key,
                Debuff = FC.GetRamdomElemWithFilter(CsvManager.Instance.GetCsvCharacterSkillDic, 1, kv =>
                {
                    var skill = kv.Value;
                    if (string.IsNullOrEmpty(skill.func_name)) return false;
                    if (!skill.is_daily) return false;
                    if (skill.skill_type != EnumCharacterType.Debuff) return false;
                    if (FC.Contains(skill.filter_character, cid)) return false;
                    if (FC.Contains(ccsv.TalentSkills, skill.id)) return false;
                    return true;
                }, random)[0].Key,
            };

            return c;
        }

        /// <summary>
        /// Whole days between the 1900 epoch, the same one the network time uses, and the given
        /// time, with the fraction dropped. Any moment within the same day yields the same seed;
        /// for example, a time 1.5 days past the epoch gives 1.
        /// </summary>
        public int GetDailyChallengeSeed(DateTime time)
        {
            return (int)(time - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays;
        }


        /// <summary>
        /// Returns true with the current network time, or false if no server answered. After the
        /// first success it never queries again and only extrapolates through GetCurrentTime.
        /// </summary>
        public bool RequestTime(out DateTime dateTime)
        {
            if (m_LastGetNetTime.HasValue)
            {
                dateTime = GetCurrentTime;
                return true;
            }

            bool found = false;
            dateTime = default(DateTime);
            // Each server gets one attempt; any exception, such as a DNS failure, socket error or
            // receive timeout, moves on to the next server.
            foreach (var s in servers)
            {
                try
                {
                    dateTime = GetNetworkTime(s);
                    found = true;
                    break;
                }
                catch
                {
                    continue;
                }
            }

            if (found)
            {
                // Both fields are updated together so GetCurrentTime can extrapolate from this
                // pair.
                m_NetTime = dateTime;
                m_LastGetNetTime = Time.realtimeSinceStartupAsDouble;
                return true;
            }


            return false;
        }

        /// <summary>
        /// Sends one request packet to the given server and converts the timestamp in the reply
        /// into a UTC DateTime. This call blocks the calling thread on DNS, send and receive.
        /// </summary>
        DateTime GetNetworkTime(string ntpServer)
        {
            // The buffer is cleared on every call so no bytes from an earlier reply go out with
            // the new request.
            m_NtpData = new byte[48];
            m_NtpData[0] = 0x1B;
            // With ClientCfg.LOCAL_SERVERS set, the host name is ignored and the loopback address
            // is used; otherwise the first resolved address is used.
            var addresses = ClientCfg.LOCAL_SERVERS ? new[] { IPAddress.Loopback } : Dns.GetHostEntry(ntpServer).AddressList;
            var ipEndPoint = new IPEndPoint(addresses[0], ClientCfg.NTP_PORT);

            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Connect(ipEndPoint);
                // A receive that takes longer than 3000 ms throws, which RequestTime catches
                // before trying the next server.
                socket.ReceiveTimeout = 3000;
                socket.Send(m_NtpData);
                socket.Receive(m_NtpData);
                socket.Close();
            }

            // The reply bytes at offsets 40 and 44 are read as whole seconds and a 32-bit binary
            // fraction of a second; both are big-endian on the wire, so they are swapped below.
            ulong intPart = BitConverter.ToUInt32(m_NtpData, 40);
            ulong fractPart = BitConverter.ToUInt32(m_NtpData, 44);

            intPart = SwapEndianness(intPart);
            fractPart = SwapEndianness(fractPart);

            // The fraction is scaled by 1000 over 2^32. For example, intPart 10 and fractPart
            // 0x80000000 give 10 × 1000 + 500 = 10500 ms. Multiplying before dividing keeps the
            // millisecond precision.
            var milliseconds = (intPart * 1000UL) + ((fractPart * 1000UL) / 0x100000000UL);

            var networkDateTime = new DateTime(1900, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds((long)milliseconds);

            return networkDateTime;
        }

        /// <summary>
        /// Reverses the byte order of the low 32 bits; for example, 0x12345678 becomes 0x78563412.
        /// Bits above 32 are ignored.
        /// </summary>
        uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }

        /// <summary>
        /// Resolves today's challenge and loads its leaderboard, then passes the content to
        /// onSuccess. onFail runs only when no network time could be had.
        /// </summary>
        public void LoadData(Action<DailyChallengeContent> onSuccess, Action onFail)
        {
            var time = GetCurrentTime;

            DailyChallengeContent data;
            // The cached challenge is reused only when network time is known and the cache is from
            // the same day as now. On a new day it falls through to regenerate.
            if (m_LastGetNetTime.HasValue && m_ChallengeContent != null && TimeUtils.IsSameDay_0Clock(time, m_ChallengeContent.DateTime))
            {
                data = m_ChallengeContent;
            }
            else if (RequestTime(out time))
            {
                data = RandomChallengeContent(time);
                m_ChallengeContent = data;
            }
            else
            {
                onFail?.Invoke();
                return;
            }

            // onSuccess runs only after the global scores have downloaded; if the board is not
            // found, neither callback runs.
            ReloadLeaderboard(time, () =>
            {
                onSuccess?.Invoke(data);
            });
        }

        /// <summary>
        /// Board names are built from unpadded numbers, in the form daily_Y_M_D, so month 3 and day
        /// 7 give daily_Y_3_7. Changing this format would point players at a different board.
        /// </summary>
        string DateTimeToLeaderboardName(DateTime time)
        {
            return $"daily_{time.Year}_{time.Month}_{time.Day}";
        }

        /// <summary>
        /// Reloads the board if none is loaded yet or if the challenge date is on a different day
        /// from now; otherwise it calls cb at once. If network time can't be obtained, cb is never
        /// called.
        /// </summary>
        public void MakeSureLeaderboardUpToDate(Action cb)
        {
            DateTime time;
            if (!RequestTime(out time))
                return;

            if (!m_SteamLeaderboard.HasValue || TimeUtils.IsDifferentDay_0Oclock(m_DataDate, time))
            {
                ReloadLeaderboard(time, cb);
            }
            else
            {
                cb?.Invoke();
            }
        }

        /// <summary>
        /// Calls onOutOfDate instead of cb when dt, the challenge's own date, is no longer today,
        /// so a result can't reach a newer day's board.
        /// </summary>
        public void MakeSureLeaderboard(DateTime dt, Action cb, Action onOutOfDate)
        {
            if (!RequestTime(out var time))
                return;

            if (TimeUtils.IsDifferentDay_0Oclock(dt, time))
            {
                onOutOfDate?.Invoke();
                return;
            }

            MakeSureLeaderboardUpToDate(cb);
        }

        /// <summary>
        /// Finds or creates the board for dt, then downloads its global and friend entries in
        /// parallel. cb runs after the global download only, without waiting for the friend
        /// download or for player names.
        /// </summary>
        private void ReloadLeaderboard(DateTime dt, Action cb)
        {
            FindOrCreateLeaderboard(dt, (r, b) =>
            {
                // A board that was not found stops the chain here, and cb is not called.
                if (r.m_bLeaderboardFound == 0)
                {
                    return;
                }

                DownloadEntireLeaderboardScores(r.m_hSteamLeaderboard,
                    (a, c) =>
                    {
                        // Only now does m_SteamLeaderboard point at the new day's board; uploads
                        // and rank queries depend on it being set.
                        m_SteamLeaderboard = a.m_hSteamLeaderboard;

                        int entriesCount = a.m_cEntryCount;

                        // Reset first so a player absent from the download is left at rank 0, not
                        // at the previous day's rank.
                        m_GlobalRank = 0;
                        // DownloadEntireLeaderboardScores has already stored this download's
                        // handle in m_GlobalSteamLeaderboardEntries before calling this callback,
                        // so it iterates the fresh entries.
                        ForEachDownloadedEntries(m_GlobalSteamLeaderboardEntries, entriesCount, entry =>
                        {
                            // Name lookups finish later; m_NickNameDic may still be missing
                            // entries when cb runs.
                            GetPlayerName(entry.m_steamIDUser, n =>
                            {
                                m_NickNameDic[entry.m_steamIDUser.m_SteamID] = n;
                            });

                            if (entry.m_steamIDUser == m_SteamID)
                            {
                                m_GlobalRank = entry.m_nGlobalRank;
                            }
                        });

                        cb?.Invoke();
                    },
                    (e, f) =>
                    {
                        int entriesCount = e.m_cEntryCount;

                        // Only the player's own entry is used, to record their rank within the
                        // friends download.
                        ForEachDownloadedEntries(m_FriendSteamLeaderboardEntries, entriesCount, entry =>
                        {
                            if (entry.m_steamIDUser == m_SteamID)
                            {
                                m_FriendRank = entry.m_nGlobalRank;
                            }
                        });
                    });
            });
        }

        /// <summary>
        /// Asks Steam for the named board, creating it if absent, sorted descending and displayed
        /// as time in seconds; cb receives the lookup result.
        /// </summary>
        public void FindOrCreateLeaderboard(DateTime time, CallResult<LeaderboardFindResult_t>.APIDispatchDelegate cb)
        {
            var handle = SteamUserStats.FindOrCreateLeaderboard(DateTimeToLeaderboardName(time),
                ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending,
                ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeSeconds);

            var result = CallResult<LeaderboardFindResult_t>.Create(cb);
            result.Set(handle);
        }

        /// <summary>
        /// Starts two downloads, one global and one friends-only, each covering ranks 1 to
        /// int.MaxValue so the whole board is fetched. Each wrapper stores its handle and count
        /// into the shared fields before calling the caller's callback, so the field-based helpers
        /// see that download.
        /// </summary>
        public void DownloadEntireLeaderboardScores(SteamLeaderboard_t steamLeaderboard, CallResult<LeaderboardScoresDownloaded_t>.APIDispatchDelegate cb_global, CallResult<LeaderboardScoresDownloaded_t>.APIDispatchDelegate cb_friend)
        {
            var task = SteamUserStats.DownloadLeaderboardEntries(steamLeaderboard,
                ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal,
                1,
                int.MaxValue);
            var result = CallResult<LeaderboardScoresDownloaded_t>.Create((r, b) =>
            {
                m_GlobalSteamLeaderboardEntries = r.m_hSteamLeaderboardEntries;
                m_GlobalSteamLeaderboardEntriesCount = r.m_cEntryCount;
                cb_global?.Invoke(r, b);
            });
            result.Set(task);

            var task1 = SteamUserStats.DownloadLeaderboardEntries(steamLeaderboard,
                ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends,
                1,
                int.MaxValue);
            var result1 = CallResult<LeaderboardScoresDownloaded_t>.Create((r, b) =>
            {
                m_FriendSteamLeaderboardEntries = r.m_hSteamLeaderboardEntries;
                m_FriendSteamLeaderboardEntriesCount = r.m_cEntryCount;
                cb_friend?.Invoke(r, b);
            });
            result1.Set(task1);
        }

        /// <summary>
        /// True when the global download count is at least index.
        /// </summary>
        public bool IndexExistedInDownloadedEntries(int index)
        {
            return m_GlobalSteamLeaderboardEntriesCount >= index;
        }

        /// <summary>
        /// True when the friend download count is at least index.
        /// </summary>
        public bool IndexExistedInDownloadedFriendEntries(int index)
        {
            return m_FriendSteamLeaderboardEntriesCount >= index;
        }

        /// <summary>
        /// Visits every entry of the last global download, indexes 0 to count − 1.
        /// </summary>
        public void ForEachDownloadedEntries(Action<LeaderboardEntry_t> action)
        {
            for (int i = 0; i < m_GlobalSteamLeaderboardEntriesCount; i++)
            {
                LeaderboardEntry_t pLeaderboardEntry;
                //get the downloaded entry
                SteamUserStats.GetDownloadedLeaderboardEntry(m_GlobalSteamLeaderboardEntries, i, out pLeaderboardEntry, null, 0);

                action?.Invoke(pLeaderboardEntry);
            }
        }

        /// <summary>
        /// Both bounds are inclusive; start 0 and end 9 visit ten entries of the global download.
        /// </summary>
        public void ForEachDownloadedEntries(int start, int end, Action<LeaderboardEntry_t> action)
        {
            for (int i = start; i <= end; i++)
            {
                LeaderboardEntry_t pLeaderboardEntry;
                //get the downloaded entry
                SteamUserStats.GetDownloadedLeaderboardEntry(m_GlobalSteamLeaderboardEntries, i, out pLeaderboardEntry, null, 0);

                action?.Invoke(pLeaderboardEntry);
            }
        }

        /// <summary>
        /// Same inclusive range walk as the global version, over the friend download.
        /// </summary>
        public void ForEachDownloadedFriendEntries(int start, int end, Action<LeaderboardEntry_t> action)
        {
            for (int i = start; i <= end; i++)
            {
                LeaderboardEntry_t pLeaderboardEntry;
                //get the downloaded entry
                SteamUserStats.GetDownloadedLeaderboardEntry(m_FriendSteamLeaderboardEntries, i, out pLeaderboardEntry, null, 0);

                action?.Invoke(pLeaderboardEntry);
            }
        }


        /// <summary>
        /// Walks the first c entries of any download handle; used where the data isn't in the
        /// shared fields.
        /// </summary>
        public void ForEachDownloadedEntries(SteamLeaderboardEntries_t entries, int c, Action<LeaderboardEntry_t> action)
        {
            for (int i = 0; i < c; i++)
            {
                LeaderboardEntry_t pLeaderboardEntry;
                //get the downloaded entry
                SteamUserStats.GetDownloadedLeaderboardEntry(entries, i, out pLeaderboardEntry, null, 0);

                action?.Invoke(pLeaderboardEntry);
            }
        }

        /// <summary>
        /// Reads one entry of the last global download by zero-based index.
        /// </summary>
        public LeaderboardEntry_t GetDownloadedLeaderboardEntry(int index)
        {
            LeaderboardEntry_t pLeaderboardEntry;
            SteamUserStats.GetDownloadedLeaderboardEntry(m_GlobalSteamLeaderboardEntries, index, out pLeaderboardEntry, null, 0);
            return pLeaderboardEntry;
        }

        /// <summary>
        /// Uploads with the keep-best method after confirming the challenge date is still today and
        /// the board is loaded. If that check fails, onOutOfDate runs and nothing is sent.
        /// </summary>
        public void UploadLeaderboardScore(DateTime dt, int score, CallResult<LeaderboardScoreUploaded_t>.APIDispatchDelegate cb, Action onOutOfDate)
        {
            MakeSureLeaderboard(dt, () =>
            {
                var task = SteamUserStats.UploadLeaderboardScore(m_SteamLeaderboard.Value, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
                var result = CallResult<LeaderboardScoreUploaded_t>.Create(cb);
                result.Set(task);
            }, onOutOfDate);
        }

        /// <summary>
        /// Queries Steam for the current player's entry alone. The callback gets 0 when the player
        /// has no entry and the rank when there is exactly one. Any other count is logged and the
        /// callback is not called.
        /// </summary>
        public void GetSelfGlobalRank(Action<int> callback)
        {
            MakeSureLeaderboardUpToDate(() =>
            {
                SteamAPICall_t task = SteamUserStats.DownloadLeaderboardEntriesForUsers(m_SteamLeaderboard.Value, new CSteamID[] { SteamUser.GetSteamID() }, 1);
                var result = CallResult<LeaderboardScoresDownloaded_t>.Create((r, b) =>
                {
                    int c = r.m_cEntryCount;
                    if (c == 0)
                    {
                        callback?.Invoke(0);
                    }
                    else if (c == 1)
                    {
                        ForEachDownloadedEntries(r.m_hSteamLeaderboardEntries, c, e =>
                        {
                            callback?.Invoke(e.m_nGlobalRank);
                        });
                    }
                    else
                    {
                        Debug.LogError($"error while get player global rank {c}");
                    }
                });
                result.Set(task);
            });
        }

        /// <summary>
        /// Steam's RequestUserInformation returns false when the name is already available, so the
        /// action runs at once. Otherwise a persona-change callback waits for this user's update.
        /// </summary>
        public void GetPlayerName(CSteamID steamID, Action<string> action)
        {
            var result = SteamFriends.RequestUserInformation(steamID, false);
            if (!result)
            {
                string name = SteamFriends.GetFriendPersonaName(steamID);
                action?.Invoke(name);
                return;
            }

            var callback = Callback<PersonaStateChange_t>.Create(p =>
            {
                // The callback fires for any user's change, so only events for the requested ID
                // are passed on, and this can happen more than once.
                if (p.m_ulSteamID == steamID.m_SteamID)
                {
                    string name = SteamFriends.GetFriendPersonaName(steamID);
                    action?.Invoke(name);
                }
            });
        }
    }


    /// <summary>
    /// Saved progress for one character: unlock and clear state, best difficulty cleared, and
    /// reserved skill nodes.
    /// </summary>
    public class CharacterData : SerializableData
    {
        public int ID;
        public bool Unlocked;
        public bool Cleared;
        public Difficulty ClearMax;
        /// <summary>
        /// Reserved nodes keyed by difficulty cast to int; TakeReserve sets a taken entry to null
        /// instead of removing it.
        /// </summary>
        public Dictionary<int, List<SkillNodeSaveData>> ReserveDic = new Dictionary<int, List<SkillNodeSaveData>>();

        public CharacterData() { }

        /// <summary>
        /// Starts a character from its CSV row, unlocked only if the row says so.
        /// </summary>
        public CharacterData(CsvCharacter csv)
        {
            ID = csv.id;
            Unlocked = csv.unlock;
        }

        /// <summary>
        /// Goes through the static GameData instance, so GameData.SetData must have been called
        /// first.
        /// </summary>
        public static CharacterData GetData(int character)
        {
            return GameData.GetData().GetCharacterData(character);
        }

        /// <summary>
        /// The order of these calls is the saved layout; reading must use the same order as
        /// writing, and adding a field anywhere but the end breaks existing saves.
        /// </summary>
        protected override void Sync()
        {
            BeginSync();

            SyncInt(ref ID);
            SyncBool(ref Unlocked);
            SyncBool(ref Cleared);
            SyncEnum(ref ClearMax);
            SyncDictILObj(ref ReserveDic);

            EndSync();
        }
    }

    /// <summary>
    /// Global save data and settings, exposed through one static instance.
    /// </summary>
    public class GameData : SerializableData
    {
        /// <summary>
        /// Written first on save and compared on load; a mismatch throws, so changing this string
        /// makes older saves unreadable.
        /// </summary>
        public const string VERSION = "Archetto";

        private static GameData Instance;

        private Dictionary<int, CharacterData> CharacterDic = new Dictionary<int, CharacterData>();

        private List<int> OrganUnlocked = new List<int>();

        private List<int> DifficultyUnlocked = new List<int>();

        private List<int> EndlessDifficultyUnlocked = new List<int>();

        private List<int> EndlessReservePoints = new List<int>();

        private List<int> SkillNodeDiscovered = new List<int>();

        private bool FunModeUnlocked;
        private List<int> FunModeBannedTriggers = new List<int>();
        private List<int> FunModeBannedEffectors = new List<int>();
        private List<int> FunModeAllBannedOrgans = new List<int>();

        private bool DailyChallengeUnlocked;

        public bool InfoDetail = true;

        public float MusicVolume = 0.5f;

        /// <summary>
        /// Volume as a whole number from 0 to 10, truncated; for example, 0.57 gives 5.
        /// </summary>
        public int MusicVolume10 => (int)(MusicVolume * 10);

        public float SEVolume = 0.5f;

        public int SEVolume10 => (int)(SEVolume * 10);

        public bool Punished;
        public GameLanguage GameLanguage = GameLanguage.English;

        public GameResolution Resolution;

        private float effectAlpha = 1f;

        private Color? effectColor;

        public int EAVolume10 => (int)(EffectAlpha * 10);

        /// <summary>
        /// Clamps to [0, 1] and keeps EffectColor in step as white with that alpha; for example,
        /// 1.7 stores 1 and -0.2 stores 0.
        /// </summary>
        public float EffectAlpha
        {
            get => effectAlpha;
            set
            {
                effectAlpha = value;
                effectAlpha = effectAlpha > 1 ? 1 : effectAlpha;
                effectAlpha = effectAlpha < 0 ? 0 : effectAlpha;
                EffectColor = new Color(1, 1, 1, effectAlpha);
            }
        }

        public Color EffectColor
        {
            // Built lazily from effectAlpha, since only effectAlpha is saved; after a load the
            // colour comes from the stored alpha.
            get
            {
                if (!effectColor.HasValue)
                {
                    effectColor = new Color(1, 1, 1, effectAlpha);
                }
                return effectColor.Value;
            }
            set => effectColor = value;
        }

        public TrainHPOption TrainHPOption = TrainHPOption.VHight;
        public TrainFrequencyOption TrainFrequencyOption;

        public bool MouseMove;

        public GameData()
        {

        }

        /// <summary>
        /// Fills in one entry per CSV character and picks the game language from the OS UI culture.
        /// </summary>
        public void Init()
        {
            foreach (var csvKVP in CsvManager.Instance.GetCsvCharacters())
            {
                var csv = csvKVP.Value;
                var characterID = csv.id;
                CharacterDic[characterID] = new CharacterData(csv);
            }

            var locale = System.Globalization.CultureInfo.InstalledUICulture.Name;
            // Only exact culture names match; for example, pt-BR or en-GB fall through to English.
            switch (locale)
            {
                case "zh-CN":
                    this.GameLanguage = GameLanguage.Chinese_Simplified;
                    break;
                case "zh-TW":
                case "zh-HK":
                case "zh-MO":
                case "zh-SG":
                    this.GameLanguage = GameLanguage.Chinese_Traditional;
                    break;
                case "de-DE":
                    this.GameLanguage = GameLanguage.Germany;
                    break;
                case "ja-JP":
                    this.GameLanguage = GameLanguage.Japanese;
                    break;
                case "ru-RU":
                    this.GameLanguage = GameLanguage.Russian;
                    break;
                case "es-ES":
                    this.GameLanguage = GameLanguage.Spanish;
                    break;
                case "pt-PT":
                    this.GameLanguage = GameLanguage.Portuguese;
                    break;
                default:
                    this.GameLanguage = GameLanguage.English;
                    break;
            }
        }

        /// <summary>
        /// Replaces the shared instance used by GetData and by CharacterData.GetData.
        /// </summary>
        public static void SetData(GameData data)
        {
            Instance = data;
        }

        public static GameData GetData()
        {
            return Instance;
        }

        /// <summary>
        /// The field order below defines the save format and must match on read and write; new
        /// fields only go at the end.
        /// </summary>
        protected override void Sync()
        {
            BeginSync();

            if (IsWrite)
            {
                W.Write(VERSION);
            }
            else
            {
                if (R.ReadString() != VERSION) throw new Exception("Game data not compatible");
            }

            SyncDictIObj(ref CharacterDic);

            // Runs after the dictionary is read, so characters added to the CSV since the save was
            // written get default entries instead of being missing.
            foreach (var csvKVP in CsvManager.Instance.GetCsvCharacters())
            {
                var csv = csvKVP.Value;
                var characterID = csv.id;
                if (!CharacterDic.ContainsKey(characterID))
                {
                    CharacterDic.Add(characterID, new CharacterData(csv));
                }
            }

            SyncBool(ref Punished);

            SyncBool(ref InfoDetail);
            SyncEnum(ref GameLanguage);

            SyncFloat(ref MusicVolume);
            SyncFloat(ref SEVolume);


            SyncEnum(ref Resolution);

            SyncListInt(ref OrganUnlocked);
            SyncListInt(ref DifficultyUnlocked);
            SyncListInt(ref SkillNodeDiscovered);

            SyncFloat(ref effectAlpha);

            SyncEnum(ref TrainHPOption);
            SyncEnum(ref TrainFrequencyOption);

            SyncListInt(ref EndlessDifficultyUnlocked);
            SyncListInt(ref EndlessReservePoints);

            SyncBool(ref FunModeUnlocked);
            SyncListInt(ref FunModeBannedTriggers);
            SyncListInt(ref FunModeBannedEffectors);
            SyncListInt(ref FunModeAllBannedOrgans);

            SyncBool(ref DailyChallengeUnlocked);
            SyncBool(ref MouseMove);

            EndSync();
        }

        public CharacterData GetCharacterData(int character)
        {
            if (CharacterDic.TryGetValue(character, out var data))
            {
                return data;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The ID must be a key in CharacterDic, or the indexer throws. Returns true only when this
        /// call changed the state.
        /// </summary>
        public bool UnlockCharacter(int character)
        {
            var data = CharacterDic[character];
            if (data.Unlocked)
            {
                return false;
            }
            else
            {
                data.Unlocked = true;
                return true;
            }
        }

        /// <summary>
        /// A character unlocked by its CSV row counts as unlocked whatever the save holds;
        /// otherwise the saved flag decides, and an unknown ID gives false.
        /// </summary>
        public bool IsCharacterUnlocked(int character)
        {
            var csv = CsvManager.Instance.GetCsvCharacter(character);
            if (csv.unlock) return true;

            bool containsKey = CharacterDic.ContainsKey(character);
            if (!containsKey) return false;

            var data = CharacterDic[character];
            var unlocked = data.Unlocked;
            return unlocked;
        }

        /// <summary>
        /// Returns false if the organ was already unlocked, so duplicates are never added.
        /// </summary>
        public bool UnlockOrgan(int organ)
        {
            if (OrganUnlocked.Contains(organ))
            {
                return false;
            }
            else
            {
                OrganUnlocked.Add(organ);
                return true;
            }
        }

        /// <summary>
        /// Organs whose CSV row doesn't need unlocking are always available; the saved list matters
        /// only for the others.
        /// </summary>
        public bool IsOrganUnlocked(int organ)
        {
            var csv = CsvManager.Instance.GetCsvWeightSkillOrgan(organ);
            if (csv.need_unlock)
            {
                return OrganUnlocked.Contains(organ);
            }
            else
            {
                return true;
            }
        }


        public bool UnlockDifficulty(int id)
        {
            if (DifficultyUnlocked.Contains(id))
            {
                return false;
            }
            else
            {
                DifficultyUnlocked.Add(id);
                return true;
            }
        }

        /// <summary>
        /// Difficulties whose CSV row doesn't need unlocking are always available.
        /// </summary>
        public bool IsDifficultyUnlocked(int id)
        {
            var csv = CsvManager.Instance.GetCsvDifficulty(id);
            if (csv.need_unlock)
            {
                return DifficultyUnlocked.Contains(id);
            }
            else
            {
                return true;
            }
        }

        public bool UnlockEndlessDifficulty(int id)
        {
            if (EndlessDifficultyUnlocked.Contains(id))
            {
                return false;
            }
            else
            {
                EndlessDifficultyUnlocked.Add(id);
                return true;
            }
        }

        /// <summary>
        /// Unlike normal difficulties, no CSV flag applies; only the saved list counts.
        /// </summary>
        public bool IsEndlessDifficultyUnlocked(int id)
        {
            return EndlessDifficultyUnlocked.Contains(id);
        }

        public void DiscoverNode(int basicid)
        {
            SkillNodeDiscovered.AddWithoutDuplicated(basicid);
        }

        public bool IsNodeDiscovered(int basicid)
        {
            return SkillNodeDiscovered.Contains(basicid);
        }

        /// <summary>
        /// The first clear records d; later clears only raise ClearMax. For example, clearing at 2
        /// and then at 1 keeps 2. An unknown character is ignored.
        /// </summary>
        public void Clear(int characterID, Difficulty d)
        {
            var data = GetCharacterData(characterID);
            if (data == null)
            {
                return;
            }

            if (!data.Cleared)
            {
                data.Cleared = true;
                data.ClearMax = d;
            }
            else
            {
                if (d > data.ClearMax)
                {
                    data.ClearMax = d;
                }
            }
        }

        /// <summary>
        /// Refuses and reports when more nodes are given than reserve points earned, where each
        /// achievement adds one point. Otherwise it replaces the reserve for the player's current
        /// difficulty.
        /// </summary>
        public void ReserveSkillNode(Player player, List<SkillNode> es)
        {
            if (es.Count > EndlessReservePoints.Count)
            {
                BugReporter.Instance.FrameEndToReport("reserve count overflow", string.Empty);
                return;
            }

            var characterID = player.CharacterID;
            var data = GetCharacterData(characterID);

            data.ReserveDic[(int)player.PlayerGameData.Difficulty] = es.Select(n => SkillNodeSaveData.CreateReserveByNode(n)).ToList();
        }

        /// <summary>
        /// A one-time take: the stored list is returned and its slot set to null, so a second call
        /// for the same difficulty returns null until a new reserve is saved.
        /// </summary>
        public List<SkillNodeSaveData> TakeReserve(int chararcterID, int difficulty)
        {
            var data = GetCharacterData(chararcterID);
            if (data.ReserveDic.TryGetValue(difficulty, out var ids))
            {
                if (ids != null)
                {
                    data.ReserveDic[difficulty] = null;
                    return ids;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each achievement ID counts once toward the reserve-point total.
        /// </summary>
        public bool AddEndlessReservePointByAchivement(int achievementID)
        {
            if (EndlessReservePoints.Contains(achievementID))
            {
                return false;
            }
            else
            {
                EndlessReservePoints.Add(achievementID);
                return true;
            }
        }

        public bool IsFunModeUnlocked()
        {
            return FunModeUnlocked;
        }

        public bool UnlockFunMode()
        {
            if (FunModeUnlocked)
            {
                return false;
            }
            else
            {
                FunModeUnlocked = true;
                return true;
            }
        }

        public int GetEndlessReservePoints()
        {
            return EndlessReservePoints.Count;
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller change saved data.
        /// </summary>
        public List<int> GetFunModeTriggers()
        {
            return FunModeBannedTriggers;
        }

        public List<int> GetFunModeEffectors()
        {
            return FunModeBannedEffectors;
        }

        public List<int> GetFunModeAllBannedOrgans()
        {
            return FunModeAllBannedOrgans;
        }

        /// <summary>
        /// Keeps the given trigger and effector lists as they are, and rebuilds the combined list
        /// as a new list of both. An ID present in both lists appears twice.
        /// </summary>
        public void SetFunModeBannedOrgans(List<int> trigger, List<int> effector)
        {
            FunModeBannedTriggers = trigger;
            FunModeBannedEffectors = effector;
            FunModeAllBannedOrgans = new List<int>();
            FunModeAllBannedOrgans.AddRange(trigger);
            FunModeAllBannedOrgans.AddRange(effector);
        }

        public bool IsDailyChallengeUnlocked()
        {
            return DailyChallengeUnlocked;
        }

        public bool UnlockDailyChallenge()
        {
            if (DailyChallengeUnlocked)
            {
                return false;
            }
            else
            {
                DailyChallengeUnlocked = true;
                return true;
            }
        }
    }
}
