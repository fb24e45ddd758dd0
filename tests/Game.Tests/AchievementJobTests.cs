using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dradavio;
using Dradavio.Achievement;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Achievements earned by play and their rewards (jobs 34, 35): runs started from the start menu earn them, the
    /// reward screen shows each kind, and the next start shows what they unlock.
    /// </summary>
    public class AchievementJobTests : IDisposable
    {
        public AchievementJobTests()
        {
            GameBoot.DeleteSaves();
        }

        public void Dispose()
        {
            InputDriver.ReleaseAll();
            GameBoot.DeleteSaves();
        }


        private static readonly string[] RewardObjs = { "CharacterRewardObj", "OrganRewardObj", "DifficultyRewardObj",
            "EndlessDifficultyRewardObj", "EndlessReservePointObj", "FunModeObj", "DailyChallengObj" };

        /// <summary>
        /// Plays a run as a player does, from a fresh start menu: Start (New run, confirmed, over a run to
        /// continue), the character at <paramref name="character"/> in the list, Enter on Difficulty One
        /// (two short levels of waves, the screens between them), the result, the summary's return to the menu, then
        /// Confirm on each reward the reward screen reveals, and quit (the game saves). Returns the shown rewards'
        /// objects, one per reward (each reward screen also handed to <paramref name="onReward"/>).
        /// </summary>
        internal static List<string> PlayClearedRun(int character = 0, Action<UIAchievementReward> onReward = null)
        {
            EnterOn(OpenDifficultySelect(GameBoot.Start(), character), 1);
            List<string> shown = ClearRunToMenu(onReward);
            GameBoot.Quit();
            return shown;
        }

        /// <summary>The difficulty screen's unit of that difficulty row clicked, then Enter, stepped until the combat HUD shows.</summary>
        internal static void EnterOn(UISelectDifficulty difficulty, int did)
        {
            SelDifficultyUnit unit = GameBoot.Field<SelDifficultyUnit[]>(difficulty, "selDifficultyUnits").Single(u => u.DID == did);
            GameBoot.Click(GameBoot.Field<Button>(unit, "IconBtn"));
            GameBoot.Click(GameBoot.Field<Button>(difficulty, "EnterGameBtn"));
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UICombatStage>() != null, 600), "the battle did not start: " + string.Join("\n", GameBoot.Errors));
        }

        /// <summary>
        /// From the first battle of a Difficulty One run: both levels played, the result, the summary's return to
        /// the menu, Confirm on each reward revealed (each reward screen also handed to <paramref name="onReward"/>).
        /// Returns the shown rewards' objects.
        /// </summary>
        internal static List<string> ClearRunToMenu(Action<UIAchievementReward> onReward = null)
        {
            if (GameBoot.Active<UITutorial>() != null)
            {
                MenuRun.Press("<Keyboard>/escape");
            }
            MenuRun.UntilWaitingForNextLevel();
            MenuRun.NextLevel();
            UIGameResult result = null;
            Assert.True(GameBoot.RunUntil(() => (result = GameBoot.Active<UIGameResult>()) != null, 60 * 12), "the last level did not end");
            Assert.True(GameBoot.RunUntil(() => GameBoot.Field<GameObject>(result, "HintObj").activeSelf, 300), "no hint");
            MenuRun.Press("<Keyboard>/enter");
            GameBoot.Click(MenuRun.BottomBtn(GameBoot.Active<UISummary>(), "ReturnToMainMenuBtn"));

            var shown = new List<string>();
            for (UIAchievementReward reward; (reward = GameBoot.Active<UIAchievementReward>()) != null;)
            {
                shown.AddRange(RewardObjs.Where(o => GameBoot.Field<GameObject>(reward, o).activeSelf));
                onReward?.Invoke(reward);
                var bottom = GameBoot.Field<GeneralBottomBtns>(reward, "GeneralBottomBtns");
                Assert.True(GameBoot.RunUntil(() => bottom.gameObject.activeSelf, 300), "the reveal never ended");
                GameBoot.Click(MenuRun.BottomBtn(reward, "ConfirmBtn"));
            }
            Assert.NotNull(GameBoot.Active<UIStartGame>());
            return shown;
        }

        /// <summary>The start menu's Start (or New run), the character at that index in the list, Confirm.</summary>
        internal static UISelectDifficulty OpenDifficultySelect(UIStartGame menu, int character)
        {
            if (GameBoot.Field<GameObject>(menu, "StartNewObj").activeSelf)
            {
                GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartNewBtn"));
                GameBoot.Click(MenuRun.BottomBtn(GameBoot.Active<UIGeneralConfirmWindow>(), "ConfirmBtn"));
            }
            else
            {
                GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            }
            UISelectCharacter select = GameBoot.Active<UISelectCharacter>();
            SelCharacterUnit unit = GameBoot.Field<SelCharacterUnit[]>(select, "selCharacterUnits")[character];
            GameBoot.Click(GameBoot.Field<Button>(unit, "UnitBtn"));
            Assert.Equal(GameData.GetData().IsCharacterUnlocked(unit.CID), GameBoot.Field<GameObject>(unit, "UnlockedObj").activeSelf);
            GameBoot.Click(MenuRun.BottomBtn(select, "ConfirmBtn"));
            return GameBoot.Active<UISelectDifficulty>();
        }

        /// <summary>The organs in a pool of the fun-mode screen opened by the difficulty screen's Edit.</summary>
        private static List<int> FunModePool(UISelectDifficulty difficulty, string pool)
        {
            GameBoot.Click(GameBoot.Field<Button>(difficulty, "EditFunBtn"));
            UIFunMode fun = GameBoot.Active<UIFunMode>();
            var marks = GameBoot.Field<List<FunModeOrganMark>>(GameBoot.Field<FunModeOrganPool>(fun, pool), "funModeOrganMarks");
            List<int> organs = marks.Where(m => m.gameObject.activeSelf).Select(m => m.OID).ToList();
            GameBoot.Click(MenuRun.BottomBtn(fun, "ReturnBtn"));
            return organs;
        }

        // ---- daily challenge, endless mode, fun mode, reserve point, difficulty, character ----
        [Fact]
        public void TheFirstClearedRunUnlocksTheModesADifficultyAndTheSecondCharacter()
        {
            Assert.False(GameBoot.Field<GameObject>(GameBoot.Start(), "DailyChallengeObj").activeSelf);
            Assert.False(GameData.GetData().IsCharacterUnlocked(2));
            Assert.False(GameData.GetData().IsDifficultyUnlocked(4));

            List<string> shown = PlayClearedRun();

            Assert.Equal(new[] { "DailyChallengObj", "EndlessDifficultyRewardObj", "DifficultyRewardObj", "EndlessReservePointObj",
                "FunModeObj", "CharacterRewardObj" }, shown);
            Assert.Empty(GameBoot.Errors);

            UIStartGame menu = GameBoot.Start();
            Assert.True(GameBoot.Field<GameObject>(menu, "DailyChallengeObj").activeSelf);
            Assert.Equal(1, GameData.GetData().GetEndlessReservePoints());
            // The second character, the unlocked difficulty, endless and fun mode: all usable.
            UISelectDifficulty difficulty = OpenDifficultySelect(menu, 1);
            GameBoot.Click(GameBoot.Field<Button>(difficulty, "EndlessSwitchBtn"));
            GameBoot.Click(GameBoot.Field<Button>(difficulty, "FunSwitchBtn"));
            Assert.True(GameBoot.Field<bool>(difficulty, "endlessMode"));
            Assert.True(GameBoot.Field<bool>(difficulty, "funMode"));
            SelDifficultyUnit four = GameBoot.Field<SelDifficultyUnit[]>(difficulty, "selDifficultyUnits").Single(u => u.DID == 4);
            Assert.False(GameBoot.Field<GameObject>(four, "LockedObj").activeSelf);
            GameBoot.Click(GameBoot.Field<Button>(four, "IconBtn"));
            GameBoot.Click(GameBoot.Field<Button>(difficulty, "EnterGameBtn"));

            Player p = Player.GetPlayer();
            Assert.Equal(2, p.CharacterID);
            Assert.Equal(100, p.TID);
            Assert.Equal(Difficulty.Four, p.PlayerGameData.Difficulty);
            Assert.True(p.FunMode);
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UICombatStage>() != null, 600), "the battle did not start");
            Assert.Empty(GameBoot.Errors);
        }

        // ---- organ ----
        [Fact]
        public void ARunClearedWithTheSecondCharacterUnlocksTheLockedOrgans()
        {
            PlayClearedRun();
            UISelectDifficulty difficulty = OpenDifficultySelect(GameBoot.Start(), 0);
            // WeightOrgan rows 2 (indirect trigger) and 18 (beam) need an unlock.
            Assert.DoesNotContain(2, FunModePool(difficulty, "TriggerPool"));

            List<string> shown = PlayClearedRun(1);

            Assert.Equal(new[] { "OrganRewardObj", "OrganRewardObj" }, shown);
            Assert.Empty(GameBoot.Errors);
            // The fun-mode pools list the unlocked organs, as the organ picks draw from them.
            difficulty = OpenDifficultySelect(GameBoot.Start(), 0);
            Assert.Contains(2, FunModePool(difficulty, "TriggerPool"));
            Assert.Contains(18, FunModePool(difficulty, "EffectorPool"));
            Assert.Empty(GameBoot.Errors);
        }
    }
}
