using System;
using System.IO;
using Dradavio;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A run as a player makes it with the shipped data: start menu, character select, the difficulty screen
    /// (right arrow to the next difficulty), Enter; and between levels the screens' own buttons to the next level.
    /// </summary>
    public static class MenuRun
    {
        public static bool InBattle => GameBoot.Active<UICombatStage>() != null && !GameDriver.I.TimeFreeze;

        /// <summary>A fresh start with no run to continue and the tutorials seen.</summary>
        public static UIStartGame Boot()
        {
            if (File.Exists(GameSaveManager.SavePath))
            {
                File.Delete(GameSaveManager.SavePath);
            }
            UIStartGame menu = GameBoot.Start();
            foreach (string key in new[] { "tutorial1", "tutorial3", "tutorial5", "tutorial" + TutorialKey.DropedCells })
            {
                PlayerPrefs.SetInt(key, 1);
            }
            return menu;
        }

        /// <summary>From the start menu shown now (no run to continue): a new run on the difficulty `right` presses away, stepped until the combat HUD shows.</summary>
        public static Player Enter(int right = 0, bool endless = false, bool fun = false)
        {
            GameBoot.Click(GameBoot.Field<DradavioButton>(GameBoot.Active<UIStartGame>(), "StartOrContinueBtn"));
            GameBoot.Click(BottomBtn(GameBoot.Active<UISelectCharacter>(), "ConfirmBtn"));
            var screen = GameBoot.Active<UISelectDifficulty>();
            for (int i = 0; i < right; i++)
            {
                Press("<Keyboard>/rightArrow");
            }
            if (endless)
            {
                GameBoot.Click(GameBoot.Field<Button>(screen, "EndlessSwitchBtn"));
            }
            if (fun)
            {
                GameBoot.Click(GameBoot.Field<Button>(screen, "FunSwitchBtn"));
            }
            GameBoot.Click(GameBoot.Field<Button>(screen, "EnterGameBtn"));
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UICombatStage>() != null, 600), "the battle did not start: " + string.Join("\n", GameBoot.Errors));
            return Player.GetPlayer();
        }

        /// <summary>Plays the level to its end and waits for the next level (loot review, picks or lobby).</summary>
        public static void UntilWaitingForNextLevel(int maxFrames = 1200)
        {
            bool waiting = false;
            EventHub.I.OnWaitForNextLevel += () => waiting = true;
            Assert.True(GameBoot.RunUntil(() => waiting, maxFrames), "the level did not end won");
        }

        /// <summary>Between levels: continues the loot review, takes the first organ offered, then (after `inLobby`, once) the lobby's Next level.</summary>
        public static void NextLevel(Action<UILobby> inLobby = null)
        {
            Assert.True(GameBoot.RunUntil(() =>
            {
                if (GameBoot.Active<UILevelReward>() is UILevelReward review)
                {
                    GameBoot.Click(BottomBtn(review, "ContinueBtn"));
                }
                else if (GameBoot.Active<UISelectSkillNodeReward>() is UISelectSkillNodeReward pick)
                {
                    GameBoot.Click(BottomBtn(pick, "ConfirmBtn"));
                }
                else if (GameBoot.Active<UITutorial>() is UITutorial tutorial)
                {
                    GameBoot.Click(BottomBtn(tutorial, "ReturnBtn"));
                }
                else if (GameBoot.Active<UILobby>() is UILobby lobby)
                {
                    inLobby?.Invoke(lobby);
                    inLobby = null;
                    ClickLobbyBtn(lobby, "NextLevelBtn");
                }
                return InBattle;
            }, 600), "the next level did not start");
        }

        public static Button BottomBtn(UIMain screen, string name)
        {
            return GameBoot.Field<Button>(GameBoot.Field<GeneralBottomBtns>(screen, "GeneralBottomBtns"), name);
        }

        /// <summary>The pointer enters a lobby button (which selects its mode), then clicks it.</summary>
        public static void ClickLobbyBtn(UILobby lobby, string name)
        {
            var btn = GameBoot.Field<LobbyBtn>(lobby, name);
            btn.OnPointerEnter(new PointerEventData(EventSystem.current));
            GameBoot.Click(GameBoot.Field<Button>(btn, "Button"));
        }

        public static void Press(string control)
        {
            InputDriver.Press(control);
            Engine.Step();
            InputDriver.Release(control);
            Engine.Step();
        }
    }
}
