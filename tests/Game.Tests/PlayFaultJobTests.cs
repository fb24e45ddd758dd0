using System;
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
    /// Faults seen in play (issue 17), each run from the start menu as a player does: character select's
    /// Return, a level's first wave at 0 ms, the shop's extra HP, continuing a cleared run at its summary.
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
    }
}
