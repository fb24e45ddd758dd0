using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dradavio;
using StandIn;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs that talk to servers: the bug reporter (job 38, TCP to the local collector) and the daily challenge
    /// (job 24, time from the local SNTP server, leaderboards from the Steam stand-in).
    /// </summary>
    public class NetworkJobTests : IDisposable
    {
        public NetworkJobTests()
        {
            GameBoot.DeleteSaves();
        }

        private static readonly byte[] PngSignature = { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A };

        private readonly string ntpPort = Environment.GetEnvironmentVariable("DRADAVIO_NTP_PORT");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DRADAVIO_NTP_PORT", ntpPort);
            BugReportServer.Stop();
            BugReportServer.Clear();
            NtpServer.Stop();
        }

        // ---- helpers ----

        /// <summary>Listens on the game's bug-report port, waiting a while if another run holds it.</summary>
        private static void StartBugReportServer()
        {
            for (int i = 0; i < 40 && !BugReportServer.Start(); i++)
            {
                Thread.Sleep(250);
            }
            Assert.True(BugReportServer.Running, "port 4601 stayed taken");
            BugReportServer.Clear();
        }

        /// <summary>A local time server on a free port, which the game's setting then names.</summary>
        private static void StartTimeServer()
        {
            int port = NtpServer.Start(0);
            Assert.NotEqual(0, port);
            Environment.SetEnvironmentVariable("DRADAVIO_NTP_PORT", port.ToString());
        }

        /// <summary>Points the game's time queries at a port where nothing answers.</summary>
        private static void UseSilentTimePort()
        {
            using (var probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                Environment.SetEnvironmentVariable("DRADAVIO_NTP_PORT", ((IPEndPoint)probe.LocalEndPoint).Port.ToString());
            }
        }

        /// <summary>Steps frames (the report is sent from a thread) until the collector holds n reports carrying token.</summary>
        private static List<BugReportServer.Report> WaitForReports(string token, int n)
        {
            List<BugReportServer.Report> got = null;
            for (int i = 0; i < 300; i++)
            {
                got = BugReportServer.Reports.Where(r => r.ErrorText.Contains(token)).ToList();
                if (got.Count >= n)
                {
                    break;
                }
                Engine.Step();
                Thread.Sleep(10);
            }
            return got;
        }

        private static string[] ErrorTexts(string token)
        {
            string folder = Application.persistentDataPath + "/Error/";
            return Directory.GetFiles(folder, "*.txt").Where(f => File.ReadAllText(f).Contains(token)).ToArray();
        }

        private static string TodaysBoard(DateTime utc)
        {
            return $"daily_{utc.Year}_{utc.Month}_{utc.Day}";
        }

        /// <summary>The start menu with the daily challenge unlocked, as the menu shows itself after the reward.</summary>
        private static UIStartGame MenuWithDailyUnlocked()
        {
            AchievementJobTests.PlayClearedRun(); // Rookie's reward
            return MenuRun.Boot();
        }

        // ---- job 38: bug reporter ----

        [Fact]
        public void Job38_ErrorAfterBoot_IsSavedAndReachesTheLocalCollector()
        {
            StartBugReportServer();
            GameBoot.Start();
            string token = "net-job38-" + Guid.NewGuid().ToString("N");
            var console = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(TextWriter.Synchronized(console));
            List<BugReportServer.Report> reports;
            try
            {
                Debug.LogError("boom " + token);
                reports = WaitForReports(token, 1);
            }
            finally
            {
                Console.SetOut(stdout);
            }

            BugReportServer.Report report = Assert.Single(reports);
            Assert.Equal(GameVersion.BuildVer, report.Version);
            Assert.Equal(2, report.Field1);
            Assert.Equal(0, report.Field2);
            Assert.StartsWith("boom " + token + "\r\n", report.ErrorText);
            Assert.Contains("BuildVersion " + GameVersion.BuildVer, report.ErrorText);
            Assert.Equal(1, report.AttachmentType);
            Assert.Equal(PngSignature, report.Image.Take(8).ToArray());
            // The sender went to this machine only, never to the fixed remote addresses.
            Assert.Contains("trying sending to 127.0.0.1", console.ToString());
            Assert.DoesNotContain("203.0.113.", console.ToString());
            // The same report stays on disk: <name>.txt with the text and <name>.png with the screenshot.
            string txt = Assert.Single(ErrorTexts(token));
            Assert.Equal(report.ErrorText, File.ReadAllText(txt));
            Assert.Equal(report.Image, File.ReadAllBytes(Path.ChangeExtension(txt, ".png")));
        }

        [Fact]
        public void Job38_OnlyNewErrorsAreReported_AndSavedWhenNoCollectorAnswers()
        {
            StartBugReportServer();
            GameBoot.Start();
            string token = "net-dedup-" + Guid.NewGuid().ToString("N");

            Debug.LogError("A " + token);
            Debug.LogError("A " + token);           // a repeat of the last message: skipped
            Debug.LogWarning("W " + token);         // not an error
            Debug.Log("L " + token);
            Debug.LogError("callbacks of '<x>' " + token); // ignored on purpose
            Debug.LogError("B " + token);
            Debug.LogError("A " + token);           // A again after B: reported again
            List<BugReportServer.Report> reports = WaitForReports(token, 3);
            GameBoot.RunUntil(() => false, 30);

            reports = BugReportServer.Reports.Where(r => r.ErrorText.Contains(token)).ToList();
            Assert.Equal(new[] { "A", "A", "B" }, reports.Select(r => r.ErrorText.Substring(0, 1)).OrderBy(s => s).ToArray());
            Assert.Equal(3, ErrorTexts(token).Length);

            // With the collector gone the send fails quietly; the files are still written.
            BugReportServer.Stop();
            string lost = "net-lost-" + Guid.NewGuid().ToString("N");
            Debug.LogError("C " + lost);
            GameBoot.RunUntil(() => ErrorTexts(lost).Length > 0, 60);
            string txt = Assert.Single(ErrorTexts(lost));
            Assert.True(File.Exists(Path.ChangeExtension(txt, ".png")));
        }

        // ---- job 24: daily challenge ----

        [Fact]
        public void Job24_DailyChallengeButton_ShowsTodaysChallengeFromTheLocalTimeServer()
        {
            StartTimeServer();
            SteamTestHooks.Reset();
            DateTime utc = DateTime.UtcNow;
            const ulong Rival = 76561197960265729UL;
            SteamTestHooks.SetLeaderboardScore(TodaysBoard(utc), Rival, 300);
            SteamTestHooks.SetLeaderboardScore(TodaysBoard(utc), SteamTestHooks.LocalSteamId, 120);
            SteamTestHooks.SetPersonaName(Rival, "Rival");
            UIStartGame menu = MenuWithDailyUnlocked();

            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "DailyChallengeBtn"));
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UIDailyChallenge>() != null, 600), "the daily challenge did not show");

            UIDailyChallenge daily = GameBoot.Active<UIDailyChallenge>();
            Assert.True(NtpServer.Answered >= 1);
            var content = GameBoot.Field<DailyChallengeContent>(daily, "m_Content");
            // "Today" is the time server's UTC time; the day seeds the content.
            Assert.InRange((content.DateTime - DateTime.UtcNow).TotalSeconds, -30, 30);
            var dm = GameCore.I.Get<DailyChallengeManager>();
            Assert.Equal((int)(content.DateTime.Date - new DateTime(1900, 1, 1)).TotalDays, dm.GetDailyChallengeSeed(content.DateTime));
            Assert.Equal($"-{content.DateTime.Year}/{content.DateTime.Month}/{content.DateTime.Day}-", GameBoot.Field<Text>(daily, "DateText").text);
            Assert.Equal(2, dm.GlobalEntriesCount);
            Assert.Equal(2, dm.GlobalRank);
            // Today's board, best first, own row marked.
            var rows = GameBoot.Field<LeaderboardUnit[]>(daily, "LeaderboardUnits");
            Assert.Equal("Rival", GameBoot.Field<Text>(rows[0], "NameText").text);
            Assert.Equal("300", GameBoot.Field<Text>(rows[0], "ScoreText").text);
            Assert.Equal("120", GameBoot.Field<Text>(rows[1], "ScoreText").text);
            Assert.True(GameBoot.Field<GameObject>(rows[1], "SelfRankSignObj").activeSelf);
            Assert.False(GameBoot.Field<GameObject>(rows[2], "ContentObj").activeSelf);
            Assert.Null(GameBoot.Active<UIGeneralConfirmWindow>());

            // The detail shows the text of the difficulty the daily run is played on; Start plays it.
            GameBoot.Click(GameBoot.Field<Button>(daily, "DetailKbBtn"));
            var detail = GameBoot.Active<UIDailyChallengeDetail>();
            Assert.Equal(CsvManager.Instance.GetCsvDifficulty((int)Difficulty.Daily).desc, GameBoot.Field<Text>(detail, "DifficultyFeatureText").text);
            Assert.NotEmpty(GameBoot.Field<Text>(detail, "DifficultyFeatureText").text);
            GameBoot.Click(MenuRun.BottomBtn(detail, "ReturnBtn"));
            GameBoot.Click(GameBoot.Field<Button>(daily, "StartGameBtn"));
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UICombatStage>() != null, 600), "the daily run did not start");
            Assert.Equal(Difficulty.Daily, MapSceneManager.CurMapScene.MapRoomData.CsvDifficulty.difficulty);
            Assert.Empty(GameBoot.Errors);
        }

        [Fact]
        public void Job24_ReturnOnTheWaitingPrompt_KeepsTheChallengeClosed()
        {
            StartTimeServer();
            SteamTestHooks.Reset();
            UIStartGame menu = MenuWithDailyUnlocked();

            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "DailyChallengeBtn"));
            UIGeneralConfirmWindow prompt = GameBoot.Active<UIGeneralConfirmWindow>();
            Assert.NotNull(prompt);
            // Return during the two-second wait that follows the loaded data.
            GameBoot.RunUntil(() => false, 30);
            GameBoot.Click(MenuRun.BottomBtn(prompt, "ReturnBtn"));
            GameBoot.RunUntil(() => false, 240);
            Assert.Null(GameBoot.Active<UIDailyChallenge>());
            Assert.Empty(GameBoot.Errors);
        }

        // The summary of a daily run that won a level sends its score at exit; when the player returned from the
        // waiting prompt and the upload then failed, the next exit sends it again.
        [Fact]
        public void Job24_AScoreWhoseUploadFailedAfterReturnIsSentAgainAtTheNextExit()
        {
            StartTimeServer();
            SteamTestHooks.Reset();
            GameBoot.Click(GameBoot.Field<DradavioButton>(MenuWithDailyUnlocked(), "DailyChallengeBtn"));
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UIDailyChallenge>() != null, 600), "the daily challenge did not show");
            GameBoot.Click(GameBoot.Field<Button>(GameBoot.Active<UIDailyChallenge>(), "StartGameBtn"));
            MenuRun.UntilWaitingForNextLevel();
            Assert.True(Player.GetPlayer().CalculateDailyChallengeScore() > 0);
            UIManager.Instance.ShowUIContent<UISummary>("UISummary", UILayerType.General).ShowUI(); // as UIGameResult opens it
            UISummary summary = GameBoot.Active<UISummary>();
            Button exit = MenuRun.BottomBtn(summary, "ReturnToMainMenuBtn");

            SteamTestHooks.Reset(); // today's board is gone, so the upload fails
            exit.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            GameBoot.Click(MenuRun.BottomBtn(GameBoot.Active<UIGeneralConfirmWindow>(), "ReturnBtn"));
            GameBoot.RunUntil(() => false, 10);
            Assert.Null(GameBoot.Active<UIGeneralConfirmWindow>());

            GameBoot.Click(exit);
            Assert.Same(summary, GameBoot.Active<UISummary>());
            Assert.NotNull(GameBoot.Active<UIGeneralConfirmWindow>());
        }

        [Fact]
        public void Job24_DailyChallenge_IsRefusedWhenLockedOrNoTimeServerAnswers()
        {
            UseSilentTimePort();
            UIStartGame menu = GameBoot.Start();
            DradavioButton button = GameBoot.Field<DradavioButton>(menu, "DailyChallengeBtn");

            // Locked: the button is hidden and does nothing.
            Assert.False(GameBoot.Field<GameObject>(menu, "DailyChallengeObj").activeSelf);
            GameBoot.Click(button);
            Assert.Null(GameBoot.Active<UIGeneralConfirmWindow>());

            // Unlocked, but no time server answers: the connection-failed tip, no challenge.
            AchievementJobTests.PlayClearedRun(); // Rookie's reward
            button = GameBoot.Field<DradavioButton>(GameBoot.Start(), "DailyChallengeBtn");
            GameBoot.Click(button);
            GameBoot.RunUntil(() => false, 180);
            UIGeneralConfirmWindow tip = GameBoot.Active<UIGeneralConfirmWindow>();
            Assert.NotNull(tip);
            Assert.Equal(CsvLocalizeMiscExt.Localize("连接失败提示"), GameBoot.Field<Text>(tip, "ContentText").text);
            Assert.Null(GameBoot.Active<UIDailyChallenge>());
        }

        [Fact]
        public void Job24_DailyScore_IsUploadedForTodayOnly()
        {
            StartTimeServer();
            SteamTestHooks.Reset();
            GameBoot.Start();
            var dm = GameCore.I.Get<DailyChallengeManager>();
            DateTime today = DateTime.UtcNow;
            bool outOfDate = false;
            bool uploaded = false;

            // A run from yesterday is refused and nothing is sent.
            dm.UploadLeaderboardScore(today.AddDays(-1), 500, (r, f) => uploaded = true, () => outOfDate = true);
            GameBoot.RunUntil(() => false, 10);
            Assert.True(outOfDate);
            Assert.False(uploaded);

            // Today's run lands on today's board, keeping the best score.
            LeaderboardScoreUploaded_t result = default;
            dm.UploadLeaderboardScore(today, 150, (r, f) => { uploaded = !f; result = r; }, null);
            Assert.True(GameBoot.RunUntil(() => uploaded, 60));
            Assert.Equal(1, result.m_bSuccess);
            Assert.Equal(150, result.m_nScore);
            Assert.Equal(1, result.m_nGlobalRankNew);
        }
    }
}
