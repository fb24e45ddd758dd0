using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dradavio;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Faults seen in play (issues 17, 21), each run from the start menu as a player does: character select's
    /// Return, a level's first wave at 0 ms, the shop's extra HP, continuing a cleared run at its summary, later
    /// runs in one session on other difficulties, a stacking buff fired past its cap.
    /// Each ends with no error logged and no bug report filed.
    /// </summary>
    public class PlayFaultJobTests : IDisposable
    {
        private static string ErrorFolder => Path.Combine(Application.persistentDataPath, "Error");

        private readonly string[] reportsBefore;

        public PlayFaultJobTests()
        {
            if (File.Exists(GameSaveManager.SavePath))
            {
                File.Delete(GameSaveManager.SavePath);
            }
            reportsBefore = Reports();
        }

        public void Dispose()
        {
            if (File.Exists(GameSaveManager.SavePath))
            {
                File.Delete(GameSaveManager.SavePath);
            }
        }

        /// <summary>Bug reports the reporter has written (one .txt each).</summary>
        private static string[] Reports()
        {
            return Directory.Exists(ErrorFolder) ? Directory.GetFiles(ErrorFolder, "*.txt") : new string[0];
        }

        private void NoErrorNoReport()
        {
            Engine.Step(); // a report is written at the end of the frame that logged it
            Assert.True(GameBoot.Errors.Count == 0, string.Join("\n", GameBoot.Errors.Take(3)));
            Assert.Empty(Reports().Except(reportsBefore));
        }

        [Fact]
        public void ReturnFromCharacterSelectComesBackToTheStartMenu()
        {
            UIStartGame menu = MenuRun.Boot();
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            GameBoot.Click(MenuRun.BottomBtn(GameBoot.Active<UISelectCharacter>(), "ReturnBtn"));

            Assert.Null(GameBoot.Active<UISelectCharacter>());
            Assert.Same(menu, GameBoot.Active<UIStartGame>());
            // The menu takes keys again: Enter opens character select once more.
            MenuRun.Press("<Keyboard>/enter");
            Assert.NotNull(GameBoot.Active<UISelectCharacter>());
            NoErrorNoReport();
        }

        [Fact]
        public void AWaveAtTheBattlesFirstFrameSpawnsAroundThePlayerNotYetBorn()
        {
            MenuRun.Boot();
            int spawned = 0;
            EventHub.I.OnEnemyFormation += f => spawned++;
            MenuRun.Enter(); // difficulty 1, level 1: wave1 at 0 ms
            Assert.True(GameBoot.RunUntil(() => spawned > 0, 120), "no wave");

            Actor enemy = MapSceneManager.CurMapScene.ActorDic.Keys.Single(a => a.TID == 2);
            Assert.Equal(20f, Vector2.Distance(enemy.Pos.ToV2(), Player.GetPlayer().Pos.ToV2()), 1);
            NoErrorNoReport();
        }

        [Fact]
        public void ExtraHpBoughtInTheShopBetweenLevelsRaisesMaxHp()
        {
            MenuRun.Boot();
            MenuRun.Enter();
            MenuRun.UntilWaitingForNextLevel();
            // The loot review and the organ picks, then the lobby.
            while (GameBoot.Active<UILobby>() == null)
            {
                UIMain screen = (UIMain)GameBoot.Active<UILevelReward>() ?? GameBoot.Active<UISelectSkillNodeReward>();
                GameBoot.Click(MenuRun.BottomBtn(screen, screen is UILevelReward ? "ContinueBtn" : "ConfirmBtn"));
            }
            var lobbyBtn = GameBoot.Field<LobbyBtn>(GameBoot.Active<UILobby>(), "ShopBtn");
            lobbyBtn.OnPointerEnter(new PointerEventData(EventSystem.current));
            GameBoot.Click(GameBoot.Field<Button>(lobbyBtn, "Button"));
            var shop = GameBoot.Active<UIShop>();
            var extraHp = GameBoot.Field<System.Collections.Generic.List<PurchaseContentUnit>>(shop, "purchaseContentUnits").First(u => u.TID == 1);
            GameBoot.Click(GameBoot.Field<Button>(extraHp, "UnitBtn"));
            Player p = Player.GetPlayer();
            int maxHp = p.MaxHP;
            // Cells as LobbyJobTests give them: the stand-in physics delivers no pickups.
            p.Cell = PlayerManager.I.GetPurchaseCost(p, 1);

            GameBoot.Click(MenuRun.BottomBtn(shop, "PurchaseBtn"));

            Assert.Equal(maxHp + 1, p.MaxHP);
            Assert.Equal(0, p.Cell);
            Assert.Equal(1, p.GetPurchasedCount(1));
            NoErrorNoReport();
        }

        [Fact]
        public void AClearedRunQuitAtItsSummaryContinuesToItsSummaryStillCleared()
        {
            MenuRun.Boot();
            // Start, character 1, difficulty 1: level 1, then level 2, the last.
            MenuRun.Enter();
            MenuRun.UntilWaitingForNextLevel();
            MenuRun.NextLevel();
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UIGameResult>() != null, 60 * 12), "the last level did not end");
            Assert.True(Player.GetPlayer().Cleared);
            UIGameResult result = GameBoot.Active<UIGameResult>();
            Assert.True(GameBoot.RunUntil(() => GameBoot.Field<GameObject>(result, "HintObj").activeSelf, 300));
            GameBoot.Click(GameBoot.Field<Button>(result, "BgBtn"));
            Assert.NotNull(GameBoot.Active<UISummary>());
            GameBoot.Quit();

            UIStartGame menu = GameBoot.Start();

            Assert.True(GameBoot.Field<GameObject>(menu, "ContinueObj").activeSelf);
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            Assert.NotNull(GameBoot.Active<UISummary>());
            Assert.True(Player.GetPlayer().Cleared);
            NoErrorNoReport();
        }

        // Runs in one session: each difficulty row a run starts on names its own map (Difficulty.csv res), so a
        // later run plays its own row's levels, not those of the map scene an earlier run built.
        [Fact]
        public void LaterRunsInOneSessionPlayTheirOwnDifficultysLevels()
        {
            string ntpPort = Environment.GetEnvironmentVariable("DRADAVIO_NTP_PORT");
            Environment.SetEnvironmentVariable("DRADAVIO_NTP_PORT", NtpServer.Start(0).ToString());
            try
            {
                GameBoot.DeleteSaves();
                UIStartGame menu = MenuRun.Boot();
                var levels = new List<int>();
                EventHub.I.OnBattleStart += room => levels.Add(Player.GetPlayer().CurLevelID);

                AchievementJobTests.EnterOn(AchievementJobTests.OpenDifficultySelect(menu, 0), 1);
                AchievementJobTests.ClearRunToMenu(); // the first clear unlocks the daily challenge
                AchievementJobTests.EnterOn(AchievementJobTests.OpenDifficultySelect(GameBoot.Active<UIStartGame>(), 0), 2);
                MenuRun.UntilWaitingForNextLevel();
                MenuRun.NextLevel();
                Assert.Equal(new[] { 1, 2, 3, 4 }, levels);

                MenuRun.Press("<Keyboard>/escape");
                GameBoot.Click(GameBoot.Field<DradavioButton>(GameBoot.Active<UIPause>(), "ReturnToMainBtn"));
                GameBoot.Click(MenuRun.BottomBtn(GameBoot.Active<UIGeneralConfirmWindow>(), "ConfirmBtn"));
                GameBoot.Click(GameBoot.Field<DradavioButton>(GameBoot.Active<UIStartGame>(), "DailyChallengeBtn"));
                Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UIDailyChallenge>() != null, 600), "the daily challenge did not show");
                GameBoot.Click(GameBoot.Field<Button>(GameBoot.Active<UIDailyChallenge>(), "StartGameBtn"));
                GameBoot.Click(MenuRun.BottomBtn(GameBoot.Active<UIGeneralConfirmWindow>(), "ConfirmBtn")); // over the left run's save
                Assert.True(GameBoot.RunUntil(() => MenuRun.InBattle, 600), "the daily run's battle did not start");

                Assert.Equal(new[] { 1, 2, 3, 4, 1 }, levels);
                Assert.Equal(Difficulty.Daily, MapSceneManager.CurMapScene.MapRoomData.CsvDifficulty.difficulty);
                NoErrorNoReport();
            }
            finally
            {
                Environment.SetEnvironmentVariable("DRADAVIO_NTP_PORT", ntpPort);
                NtpServer.Stop();
            }
        }

        // A stacking buff stops at its cap: the blaze organ (SkillNode.csv 201: max_layer 5, duration 1 s) firing on
        // one enemy again and again keeps its blaze at 5 layers, the adds past the cap refresh the buff's time (it
        // outlives its duration), and a burst deals at most 5 layers' damage.
        [Fact]
        public void ABlazeFiredAgainAndAgainStopsAtItsMaxLayers_AndRefreshesItsTime()
        {
            Player p = OrganJobTests.BattleWith((OrganJobTests.StartProjectile, 0, 91), (pl => OrganJobTests.StartProjectile(pl).GetChildNode[0], 0, 201));
            var layers = new List<int>();
            var bursts = new List<int>();
            var firstLayerAt = new Dictionary<BlazeBuff, float>();
            EventHub.I.OnActorBuffAddLayer += (owner, b) =>
            {
                if (b is BlazeBuff blaze)
                {
                    firstLayerAt.TryAdd(blaze, Time.time);
                    layers.Add(blaze.BuffLayer);
                }
            };
            EventHub.I.OnBuffExplode += b => bursts.Add(GameBoot.Field<int>(b, "consumeLayer"));

            Func<bool> outlived = () => firstLayerAt.Any(b => b.Key.Attach && Time.time - b.Value > 1.5f);
            Assert.True(OrganJobTests.FightUntil(p, outlived, hit: false) || GameBoot.RunUntil(outlived, 240),
                "no blaze outlived its duration: " + string.Join(",", layers));
            Assert.Equal(5, layers.Max());
            Assert.True(layers.Count(l => l == 5) > 3, "no adds past the cap: " + string.Join(",", layers));
            Assert.NotEmpty(bursts);
            Assert.All(bursts, l => Assert.InRange(l, 1, 5));
            NoErrorNoReport();
        }
    }
}
