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

        private static UIStartGame Boot()
        {
            UIStartGame menu = GameBoot.Start();
            foreach (string key in new[] { "tutorial1", "tutorial3", "tutorial5", "tutorial" + TutorialKey.DropedCells })
            {
                PlayerPrefs.SetInt(key, 1);
            }
            return menu;
        }

        private static Button BottomBtn(UIMain screen, string name)
        {
            return GameBoot.Field<Button>(GameBoot.Field<GeneralBottomBtns>(screen, "GeneralBottomBtns"), name);
        }

        private static void Press(string control)
        {
            InputDriver.Press(control);
            Engine.Step();
            InputDriver.Release(control);
            Engine.Step();
        }

        [Fact]
        public void ReturnFromCharacterSelectComesBackToTheStartMenu()
        {
            UIStartGame menu = Boot();
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            GameBoot.Click(BottomBtn(GameBoot.Active<UISelectCharacter>(), "ReturnBtn"));

            Assert.Null(GameBoot.Active<UISelectCharacter>());
            Assert.Same(menu, GameBoot.Active<UIStartGame>());
            // The menu takes keys again: Enter opens character select once more.
            Press("<Keyboard>/enter");
            Assert.NotNull(GameBoot.Active<UISelectCharacter>());
            NoErrorNoReport();
        }

        [Fact]
        public void AWaveAtTheBattlesFirstFrameSpawnsAroundThePlayerNotYetBorn()
        {
            Boot();
            int spawned = 0;
            EventHub.I.OnEnemyFormation += f => spawned++;
            // Level 3 (wave1 at 0 ms) is difficulty Two's, not selectable yet: entered as BattleJobTests do.
            UIManager.Instance.HideUIContent<UIStartGame>();
            UISelectDifficulty.CreateNewGame(1, Difficulty.Two, false, false, false, null);
            Assert.True(GameBoot.RunUntil(() => spawned > 0, 120), "no wave");

            Actor enemy = MapSceneManager.CurMapScene.ActorDic.Keys.Single(a => a.Csv.team == 2);
            Assert.Equal(20f, Vector2.Distance(enemy.Pos.ToV2(), Player.GetPlayer().Pos.ToV2()), 1);
            NoErrorNoReport();
        }

        [Fact]
        public void ExtraHpBoughtInTheShopBetweenLevelsRaisesMaxHp()
        {
            Boot();
            bool waiting = false;
            EventHub.I.OnWaitForNextLevel += () => waiting = true;
            // Difficulty Two's first level (1 s) leads to the shop: entered as LobbyJobTests do.
            UIManager.Instance.HideUIContent<UIStartGame>();
            UISelectDifficulty.CreateNewGame(1, Difficulty.Two, false, false, false, null);
            Assert.True(GameBoot.RunUntil(() => waiting, 600), "the first level did not end");
            // The level's organ picks, then the lobby.
            while (GameBoot.Active<UISelectSkillNodeReward>() != null)
            {
                GameBoot.Click(BottomBtn(GameBoot.Active<UISelectSkillNodeReward>(), "ConfirmBtn"));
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

            GameBoot.Click(BottomBtn(shop, "PurchaseBtn"));

            Assert.Equal(maxHp + 1, p.MaxHP);
            Assert.Equal(0, p.Cell);
            Assert.Equal(1, p.GetPurchasedCount(1));
            NoErrorNoReport();
        }

        [Fact]
        public void AClearedRunQuitAtItsSummaryContinuesToItsSummaryStillCleared()
        {
            UIStartGame menu = Boot();
            // Start, character 1, difficulty One: level 1 (60 s, no waves, the last level).
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            GameBoot.Click(BottomBtn(GameBoot.Active<UISelectCharacter>(), "ConfirmBtn"));
            GameBoot.Click(GameBoot.Field<Button>(GameBoot.Active<UISelectDifficulty>(), "EnterGameBtn"));
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UIGameResult>() != null, 60 * 70), "the level did not end");
            Assert.True(Player.GetPlayer().Cleared);
            UIGameResult result = GameBoot.Active<UIGameResult>();
            Assert.True(GameBoot.RunUntil(() => GameBoot.Field<GameObject>(result, "HintObj").activeSelf, 300));
            GameBoot.Click(GameBoot.Field<Button>(result, "BgBtn"));
            Assert.NotNull(GameBoot.Active<UISummary>());
            GameBoot.Quit();

            menu = GameBoot.Start();

            Assert.True(GameBoot.Field<GameObject>(menu, "ContinueObj").activeSelf);
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            Assert.NotNull(GameBoot.Active<UISummary>());
            Assert.True(Player.GetPlayer().Cleared);
            NoErrorNoReport();
        }
    }
}
