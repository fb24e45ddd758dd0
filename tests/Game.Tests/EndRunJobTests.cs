/*
 * Drives whole runs through the real menus and checks what outlasts them: continuing a saved run,
 * the summary and reward screens, reserved organs, endless and fun modes, achievements, saves and
 * Steam. Each test begins and ends with account 0's save files deleted. Most tests follow the same
 * order: GameBoot.Start, then a run opened with NewRun, then the end forced by setting Cleared and
 * calling NotifyGameEnd, or by clicking the summary's buttons. After that comes GameBoot.Quit,
 * which saves, and a second Start, which must find what was saved. Screen state is read through
 * private fields by name with GameBoot.Field.
 */
using System;
using System.IO;
using System.Linq;
using Dradavio;
using Dradavio.Achievement;
using StandIn;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs at the end of a run and across runs: continue (5), summary (22), reserve (23), endless (25),
    /// fun mode (26), achievements (34, 35), Steam (39), saves (40).</summary>
    public class EndRunJobTests : IDisposable
    {
        /// <summary>The save folder of Steam account 0.</summary>
        private static string AccountFolder
        {
            // Save files are checked by name inside this folder. The test on running without Steam
            // also asserts that the game's persistent path resolves here.
            get { return Path.Combine(GameBoot.SaveFolder, "0"); }
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and each one
        /// starts with no saves.
        /// </summary>
        public EndRunJobTests()
        {
            GameBoot.DeleteSaves();
        }

        /// <summary>Leaves no saves behind for the next test.</summary>
        public void Dispose()
        {
            // Hook state a test set, such as SetInitialized(true) or leaderboard scores, must not
            // reach the next test.
            SteamTestHooks.Reset();
            GameBoot.DeleteSaves();
        }


        /// <summary>A new run made from the start menu on difficulty 1 (MenuRun.Enter), stepped until the battle shows.</summary>
        private static Player NewRun(bool endless = false, bool fun = false)
        {
            // With right left at 0 no arrow is pressed, so the run is on the first difficulty;
            // tests assert Difficulty.One from it.
            return MenuRun.Enter(0, endless, fun);
        }

        /// <summary>The summary screen, opened as UIGameResult opens it on any key.</summary>
        private static UISummary ShowSummary()
        {
            // Opened directly rather than through UIGameResult. The one Step lets the screen
            // become active before Active looks for it.
            UIManager.Instance.ShowUIContent<UISummary>("UISummary", UILayerType.General).ShowUI();
            Engine.Step();
            return GameBoot.Active<UISummary>();
        }

        private static bool Shown(UIMain screen, string objField)
        {
            // activeSelf reads the object's own flag, so a section counts as shown even when a
            // parent happens to be inactive.
            return GameBoot.Field<GameObject>(screen, objField).activeSelf;
        }

        // ---- job 40 ----
        [Fact]
        public void RunSavedAtQuitIsOfferedAsContinueByTheNextStart()
        {
            // The first start after DeleteSaves has no run to continue, so the Continue section
            // starts hidden.
            Assert.False(Shown(GameBoot.Start(), "ContinueObj"));
            Player p = NewRun();
            // The seed is captured so the later check proves the saved run, not a fresh one, is
            // what loads.
            int seed = p.SRandom.Seed;
            GameBoot.Quit();

            UIStartGame menu = GameBoot.Start();

            Assert.True(Shown(menu, "ContinueObj"));
            Assert.True(Shown(menu, "StartNewObj"));
            // Character 1 is the one Enter confirms without changing the selection.
            Assert.Equal(1, GameSaveData.GetData().CharacterID);
            Assert.Equal(Difficulty.One, GameSaveData.GetData().PlayerGameData.Difficulty);
            Assert.Equal(seed, GameSaveData.GetData().Srand.Seed);
            Assert.True(File.Exists(Path.Combine(AccountFolder, "gamedata")));
            Assert.True(File.Exists(Path.Combine(AccountFolder, "stat")));
        }

        [Fact]
        public void BrokenSaveFilesAreReplacedWithoutStoppingTheStart()
        {
            GameBoot.Start();
            Player p = NewRun();
            // The run is ended as cleared before quitting, so there is earned progress that the
            // broken files must not bring back.
            p.Cleared = true;
            EventHub.I.NotifyGameEnd(p);
            GameBoot.Quit();
            foreach (string name in new[] { "gamedata", "save", "stat" })
            {
                // Each file is overwritten with three arbitrary bytes, so none of them reads back
                // as the data written at quit.
                File.WriteAllBytes(Path.Combine(AccountFolder, name), new byte[] { 1, 2, 3 });
            }

            UIStartGame menu = GameBoot.Start();

            // The start still reaches the menu. The broken save is discarded, and the achievement
            // and daily unlock earned before are gone.
            Assert.False(Shown(menu, "ContinueObj"));
            Assert.Null(GameSaveData.GetData());
            Assert.False(AchievementManager.Instance.GetAchievement(1).Finished);
            Assert.False(GameData.GetData().IsDailyChallengeUnlocked());
            // The stat file was written again during the start. It now parses, and holds one entry
            // per achievement row in the CSV.
            var rebuilt = new Swift.RingBuffer(File.ReadAllBytes(Path.Combine(AccountFolder, "stat"))).Read<AchievementData>();
            Assert.Equal(CsvManager.Instance.GetCsvAchievements().Count, rebuilt.Achievements.Count);
        }

        [Fact]
        public void AShorterGameDataWrittenOverALongerOneReadsBack()
        {
            GameBoot.Start();
            // The first save holds ten banned organs and the second holds none. Reading back the
            // shorter file must not pick up bytes left over from the longer one.
            GameData.GetData().SetFunModeBannedOrgans(new System.Collections.Generic.List<int> { 1, 2, 3, 4, 5, 6, 7, 8 }, new System.Collections.Generic.List<int> { 9, 10 });
            GameBoot.Quit();
            GameBoot.Start();
            GameData.GetData().SetFunModeBannedOrgans(new System.Collections.Generic.List<int>(), new System.Collections.Generic.List<int>());
            GameData.GetData().MusicVolume = 0.3f;
            GameBoot.Quit();

            GameBoot.Start();

            Assert.Empty(GameData.GetData().GetFunModeAllBannedOrgans());
            Assert.Equal(0.3f, GameData.GetData().MusicVolume);
        }

        // ---- job 5 ----
        [Fact]
        public void ContinueResumesTheSavedFirstLevelBattle()
        {
            GameBoot.Start();
            Player p = NewRun();
            // The node count is compared after the continue to show the skill nodes came back from
            // the save.
            int nodes = p.AllSkillNodes.Count;
            GameBoot.Quit();
            UIStartGame menu = GameBoot.Start();

            // With a save present the same button continues the run instead of starting a new one.
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));

            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UICombatStage>() != null, 600), "the battle did not resume");
            Assert.Null(GameBoot.Active<UIStartGame>());
            Player q = Player.GetPlayer();
            // Continue builds a new Player object from the save, so it must differ by reference
            // yet match the seed and the node count.
            Assert.NotSame(p, q);
            Assert.Equal(p.SRandom.Seed, q.SRandom.Seed);
            Assert.Equal(nodes, q.AllSkillNodes.Count);
            Assert.Single(q.Brains);
        }

        [Fact]
        public void ContinueOpensTheScreenOfTheSavedPhase()
        {
            // after a won level with nothing to pick: the lobby
            GameBoot.Start();
            Player p = NewRun();
            // The level is marked won with both pick chances at 0. RecordPlayer then saves the
            // phase after the level, so the continue shows the lobby and no pick screen.
            p.CurLevelFinished = true;
            p.PassLevelSkillNodeSelectChance = 0;
            p.LevelUpSkillNodeSelectChance = 0;
            GameSaveManager.Instance.RecordPlayer();
            GameBoot.Quit();
            GameBoot.Click(GameBoot.Field<DradavioButton>(GameBoot.Start(), "StartOrContinueBtn"));
            Assert.NotNull(GameBoot.Active<UILobby>());

            // at the summary: the summary again
            ShowSummary();
            // Quitting while the summary shows saves the run in its summary phase.
            GameBoot.Quit();
            GameBoot.Click(GameBoot.Field<DradavioButton>(GameBoot.Start(), "StartOrContinueBtn"));
            Assert.NotNull(GameBoot.Active<UISummary>());
            Assert.True(Player.GetPlayer().SummaryPhase);
        }

        // ---- job 22 ----
        [Fact]
        public void LostRunLeavesTheSummaryForANewStart()
        {
            GameBoot.Start();
            Player p = NewRun();
            // A run started without the endless switch shows the difficulty section and hides the
            // endless one.
            UISummary summary = ShowSummary();
            Assert.True(Shown(summary, "DifficultyObj"));
            Assert.False(Shown(summary, "EndlessRelatedObj"));

            // Cleared was never set, so this is the lost run's way back to the menu.
            GameBoot.Click(MenuRun.BottomBtn(summary, "ReturnToMainMenuBtn"));

            UIStartGame menu = GameBoot.Active<UIStartGame>();
            Assert.NotNull(menu);
            Assert.False(Shown(menu, "ContinueObj"));
            Assert.Null(GameBoot.Active<UIAchievementReward>());
            // Nothing of the lost run is left: no player, no save data and no save file. No clear
            // or achievement was credited either.
            Assert.Null(Player.GetPlayer());
            Assert.Null(GameSaveData.GetData());
            Assert.False(File.Exists(GameSaveManager.SavePath));
            Assert.False(CharacterData.GetData(1).Cleared);
            Assert.False(AchievementManager.Instance.GetAchievement(1).Finished);
        }

        // ---- job 35 (and the cleared branch of 22) ----
        [Fact]
        public void ClearedRunRevealsItsRewardThenRetriesTheSameRun()
        {
            GameBoot.Start();
            Player p = NewRun();
            // Cleared is set by hand instead of playing the level to its end.
            p.Cleared = true;
            UISummary summary = ShowSummary();

            // Retry on a cleared run shows the achievement reward first, before any new run
            // starts.
            GameBoot.Click(MenuRun.BottomBtn(summary, "RetryBtn"));

            UIAchievementReward reward = GameBoot.Active<UIAchievementReward>();
            Assert.NotNull(reward);
            Assert.True(Shown(reward, "DailyChallengObj"));
            Assert.True(CharacterData.GetData(1).Cleared);
            Assert.Equal(Difficulty.One, CharacterData.GetData(1).ClearMax);
            Assert.True(GameData.GetData().IsDailyChallengeUnlocked());
            var bottom = GameBoot.Field<GeneralBottomBtns>(reward, "GeneralBottomBtns");
            // The bottom buttons stay hidden while the reward is revealed and appear when the
            // reveal ends, within 300 frames.
            Assert.False(bottom.gameObject.activeSelf);
            Assert.True(GameBoot.RunUntil(() => bottom.gameObject.activeSelf, 300), "the reveal never ended");

            // Confirm on each reward the run earned, revealed in turn.
            while (GameBoot.Active<UIAchievementReward>() != null && GameBoot.RunUntil(() => bottom.gameObject.activeSelf, 300))
            {
                // Each confirm either reveals the next earned reward or closes the screen. The
                // loop stops when the screen is gone or a reveal doesn't end in time.
                GameBoot.Click(MenuRun.BottomBtn(reward, "ConfirmBtn"));
            }

            Assert.Null(GameBoot.Active<UIAchievementReward>());
            Player next = Player.GetPlayer();
            Assert.NotNull(next);
            // After the rewards, Retry starts a new Player with the same character and difficulty
            // and steps on into the battle.
            Assert.NotSame(p, next);
            Assert.Equal(1, next.CharacterID);
            Assert.Equal(Difficulty.One, next.PlayerGameData.Difficulty);
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UICombatStage>() != null, 600));
        }

        // ---- job 34 ----
        [Fact]
        public void AchievementIsKeptInStatAndItsRewardReappliedAfterGameDataIsLost()
        {
            GameBoot.Start();
            Player p = NewRun();
            // Seven kills are added so the stat has a known value to compare after the reload.
            AchievementManager.Instance.AddDataStatValue(DataStatType.MonsterKilled, 7);
            p.Cleared = true;
            EventHub.I.NotifyGameEnd(p);
            Assert.True(AchievementManager.Instance.GetAchievement(1).Finished);
            Assert.Contains(1, p.PlayerGameData.Achievements);
            Assert.True(GameData.GetData().IsDailyChallengeUnlocked());
            GameBoot.Quit();
            // Only gamedata is removed and stat is kept, so the achievement, the kill count and
            // the daily unlock it grants must all be restored from stat.
            File.Delete(Path.Combine(AccountFolder, "gamedata"));

            GameBoot.Start();

            Assert.True(AchievementManager.Instance.GetAchievement(1).Finished);
            Assert.Equal(7, AchievementManager.Instance.GetDataStatValue(DataStatType.MonsterKilled));
            Assert.True(GameData.GetData().IsDailyChallengeUnlocked());
        }

        // A stat file that holds an achievement whose row is gone (as a version with one more row wrote it) still
        // loads: the earned achievement and the stats stay, and the unknown entry is dropped.
        [Fact]
        public void AnAchievementWhoseRowIsGoneLeavesTheRestOfTheStatFileLoaded()
        {
            GameBoot.Start();
            Player p = NewRun();
            AchievementManager.Instance.AddDataStatValue(DataStatType.MonsterKilled, 7);
            p.Cleared = true;
            EventHub.I.NotifyGameEnd(p);
            GameBoot.Quit();
            string stat = Path.Combine(AccountFolder, "stat");
            // The saved stat is read, given an extra entry keyed 999 that copies achievement 1,
            // and saved back with SaveData.
            var data = new Swift.RingBuffer(File.ReadAllBytes(stat)).Read<AchievementData>();
            data.Achievements.Add(999, AchievementManager.CreateAchievement(1));
            AchievementManager.Instance.SaveData(data);

            GameBoot.Start();

            Assert.True(AchievementManager.Instance.GetAchievement(1).Finished);
            Assert.Equal(7, AchievementManager.Instance.GetDataStatValue(DataStatType.MonsterKilled));
            // The unknown key is dropped on load, while the entries that have rows stay.
            Assert.Null(AchievementManager.Instance.GetAchievement(999));
        }

        [Fact]
        public void FunModeRunsNeverAdvanceAchievements()
        {
            GameBoot.Start();
            // By hand: the run that earns fun mode also earns the achievement and daily challenge this test needs unearned.
            GameData.GetData().UnlockFunMode();
            Player p = NewRun(fun: true);
            Assert.True(p.FunMode);

            // Five kills are added during a fun run. After the game end the stat still reads 0,
            // and no achievement or daily unlock follows.
            AchievementManager.Instance.AddDataStatValue(DataStatType.MonsterKilled, 5);
            p.Cleared = true;
            EventHub.I.NotifyGameEnd(p);

            Assert.Equal(0, AchievementManager.Instance.GetDataStatValue(DataStatType.MonsterKilled));
            Assert.False(AchievementManager.Instance.GetAchievement(1).Finished);
            Assert.False(GameData.GetData().IsDailyChallengeUnlocked());
        }

        // ---- job 23 ----
        [Fact]
        public void OrganReservedAtTheSummaryIsCarriedIntoTheNextEndlessRun()
        {
            // A cleared run played beforehand lets the endless switch take effect. Without one the
            // run stays non-endless, as the next test shows.
            AchievementJobTests.PlayClearedRun();
            GameBoot.Start();
            NewRun(endless: true);
            UISummary summary = ShowSummary();
            Assert.True(Shown(summary, "EndlessRelatedObj"));

            // The reserve screen takes the first organ offered, marks it and reserves it. The
            // count then reads 1/1 before returning to the summary.
            GameBoot.Click(GameBoot.Field<Button>(summary, "ReserveBtn"));
            UIReserveOrgan reserve = GameBoot.Active<UIReserveOrgan>();
            SkillNodeIcon icon = GameBoot.Field<System.Collections.Generic.List<SkillNodeIcon>>(reserve, "skillNodeIcons")[0];
            SkillNode kept = icon.SkillNode;
            GameBoot.Click(GameBoot.Field<Button>(icon, "IconBtn"));
            GameBoot.Click(MenuRun.BottomBtn(reserve, "ReserveBtn"));
            Assert.Equal("1/1", GameBoot.Field<Text>(reserve, "ReserveCount").text);
            GameBoot.Click(MenuRun.BottomBtn(reserve, "ReturnBtn"));
            Assert.Null(GameBoot.Active<UIReserveOrgan>());
            // Retry from the endless summary starts the next endless run, which should bring the
            // reserved organ along.
            GameBoot.Click(MenuRun.BottomBtn(summary, "RetryBtn"));

            Player next = Player.GetPlayer();
            Assert.True(next.EndlessMode);
            // Matching ID and RandomSeed identify the reserved organ itself, not just any organ of
            // the same kind.
            Assert.Contains(next.SkillNodeInventory, n => n.ID == kept.ID && n.RandomSeed == kept.RandomSeed);
            // Once the organ is carried into the run, the character's reserve slot 1 is left
            // empty.
            Assert.Null(CharacterData.GetData(1).ReserveDic[1]);
        }

        // ---- job 25 ----
        [Fact]
        public void EndlessRunNeedsItsDifficultyUnlockedAndPlaysEndlessLevels()
        {
            GameBoot.Start();
            // Before any cleared run the endless switch changes nothing, and a normal first level
            // loads.
            Player locked = NewRun(endless: true);
            Assert.False(locked.EndlessMode);
            Assert.False(locked.CurCsvLevel.endlessLevel);

            AchievementJobTests.PlayClearedRun();
            GameBoot.Start();
            Player p = NewRun(endless: true);

            Assert.True(p.EndlessMode);
            // The first endless level uses endless row 1, which has hp_scale 100 and two
            // timelines.
            Assert.Equal(1, p.CurEndlessLevelID);
            Assert.True(p.CurCsvLevel.endlessLevel);
            Assert.Equal(100, p.CurCsvLevel.hp_scale);
            Assert.Equal(2, p.CurCsvLevel.EndlessLevelTimeLines.Count);
        }

        // From the menu, level after level through the screens between them: the Basic row leads on to the Normal row,
        // every fifth level is the Boss row, level 15 brings its random elite, and past 15 the levels harden.
        [Fact]
        public void EndlessRunPlaysTheNormalAndBossRowsAndMeetsAnEliteAtLevel15()
        {
            AchievementJobTests.PlayClearedRun();
            MenuRun.Boot();
            Player p = MenuRun.Enter(endless: true);
            var rows = new System.Collections.Generic.List<int>();
            var elitesAt = new System.Collections.Generic.List<int>();
            // Records the level count each time an elite actor is added. Only one entry, at level
            // 15, is expected.
            EventHub.I.OnAddActor += a => { if (a.Csv.monstertype == MonsterType.Elite) elitesAt.Add(p.CurLevelCount); };

            // The level count starts at 1, so the loop records 16 rows. Row 1 is level 1, row 3
            // falls on levels 5, 10 and 15, and every other level uses row 2.
            while (p.CurLevelCount <= 16)
            {
                rows.Add(p.CurEndlessLevelID);
                MenuRun.UntilWaitingForNextLevel(900);
                MenuRun.NextLevel();
            }

            Assert.Equal(new[] { 1, 2, 2, 2, 3, 2, 2, 2, 2, 3, 2, 2, 2, 2, 3, 2 }, rows);
            Assert.Equal(new[] { 15 }, elitesAt);
            // The loop leaves the player on level 17, past 15, whose hp_scale adds GameConfig's
            // EndlessHpScale to 200.
            Assert.Equal(200 + GameConfig.Instance.EndlessHpScale, p.CurCsvLevel.hp_scale);
            Assert.Empty(GameBoot.Errors);
        }

        // ---- job 26 ----
        /// <summary>The fun mode screen opened from the difficulty screen's Edit button.</summary>
        private static UIFunMode OpenFunMode()
        {
            AchievementJobTests.PlayClearedRun();
            AchievementJobTests.PlayClearedRun(1);
            GameBoot.Start();
            // ShowUI(1) opens the difficulty screen directly instead of going through the start
            // menu and character select.
            UIManager.Instance.ShowUIContent<UISelectDifficulty>("UISelectDifficulty", UILayerType.General, null).ShowUI(1);
            GameBoot.Click(GameBoot.Field<Button>(GameBoot.Active<UISelectDifficulty>(), "EditFunBtn"));
            return GameBoot.Active<UIFunMode>();
        }

        private static FunModeOrganMark Mark(UIFunMode ui, string pool, int organ)
        {
            var marks = GameBoot.Field<System.Collections.Generic.List<FunModeOrganMark>>(GameBoot.Field<FunModeOrganPool>(ui, pool), "funModeOrganMarks");
            // First throws if the pool has no mark for that organ, which fails the test.
            return marks.First(m => m.OID == organ);
        }

        [Fact]
        public void FunModeBansAreSavedAndCarriedIntoAFunRun()
        {
            UIFunMode ui = OpenFunMode();
            // Bans trigger organ 2. Return then saves the bans and closes the screen.
            GameBoot.Click(GameBoot.Field<Button>(Mark(ui, "TriggerPool", 2), "OrganBtn"));
            GameBoot.Click(MenuRun.BottomBtn(ui, "ReturnBtn"));
            Assert.Null(GameBoot.Active<UIFunMode>());
            GameBoot.Quit();

            GameBoot.Start();
            // The ban outlived the quit and restart, and the fun run copies it into
            // FunModeBannedOrgans.
            Assert.Equal(new[] { 2 }, GameData.GetData().GetFunModeAllBannedOrgans());
            Player p = NewRun(fun: true);
            Assert.True(p.FunMode);
            Assert.Equal(new[] { 2 }, p.FunModeBannedOrgans);
        }

        [Fact]
        public void FunModeKeepsAtLeastOneTriggerAndOneEffector()
        {
            UIFunMode ui = OpenFunMode();
            // Banning every effector breaks the one-effector rule, so Return keeps the screen open
            // and saves no bans.
            foreach (var mark in GameBoot.Field<System.Collections.Generic.List<FunModeOrganMark>>(GameBoot.Field<FunModeOrganPool>(ui, "EffectorPool"), "funModeOrganMarks"))
            {
                GameBoot.Click(GameBoot.Field<Button>(mark, "OrganBtn"));
            }
            GameBoot.Click(MenuRun.BottomBtn(ui, "ReturnBtn"));

            Assert.NotNull(GameBoot.Active<UIFunMode>());
            Assert.Empty(GameData.GetData().GetFunModeAllBannedOrgans());

            // ResetReserveBtn clears the marks, after which Return closes the screen with an empty
            // ban list.
            GameBoot.Click(MenuRun.BottomBtn(ui, "ResetReserveBtn"));
            GameBoot.Click(MenuRun.BottomBtn(ui, "ReturnBtn"));
            Assert.Null(GameBoot.Active<UIFunMode>());
            Assert.Empty(GameData.GetData().GetFunModeAllBannedOrgans());
        }

        // ---- job 39 ----
        [Fact]
        public void WithoutSteamNothingThrowsAndSavesGoToAccountZero()
        {
            GameBoot.Start();
            Player p = NewRun();
            p.Cleared = true;
            EventHub.I.NotifyGameEnd(p);
            GameBoot.Quit();

            Assert.Empty(GameBoot.Errors);
            // GetFullPath normalises the game's path so it compares equal to the combined account
            // folder.
            Assert.Equal(AccountFolder, Path.GetFullPath(ClientCfg.PERSISTENT_PATH));
            Assert.True(File.Exists(Path.Combine(AccountFolder, "gamedata")));
            Assert.True(File.Exists(Path.Combine(AccountFolder, "stat")));
            bool achieved;
            // Without Steam running the achievement was never pushed, so achieved stays false.
            SteamUserStats.GetAchievement("Rookie", out achieved);
            Assert.False(achieved);
        }

        [Fact]
        public void WithSteamRunningAFinishedAchievementIsPushed()
        {
            // SteamManager keeps its first answer for the process: take it before Steam "starts", so no
            // later test sees Steam as running.
            _ = SteamManager.Initialized;
            // Hooks now report Steam as running for this process only after the first answer above
            // was taken.
            SteamTestHooks.SetInitialized(true);
            GameBoot.Start();
            Player p = NewRun();
            p.Cleared = true;
            EventHub.I.NotifyGameEnd(p);
            // One frame lets the game end's handlers push the finished achievement before it is
            // read back.
            Engine.Step();

            bool achieved;
            Assert.True(SteamUserStats.GetAchievement("Rookie", out achieved));
            Assert.True(achieved);
        }
    }
}
