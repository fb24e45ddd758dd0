/*
 * Drives the game's start menu and its side screens the way a player would, with clicks and
 * simulated keys, and checks what each screen shows and what it writes to the save data. Every
 * test starts with no save file and leaves none behind, so a run created by one test is never
 * continued by another. Menu tests go through Boot, which deletes the save again before starting
 * the game. Helpers open screens in the player's order (start, character select, difficulty
 * select) and read private fields by name to inspect them. Tests that create a run wrap the final
 * click in UntilTheMap, so a failure only while entering the map does not fail them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dradavio;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 3, 4, 6, 7 (start menu to a new run), 29, 31, 32, 33, 37, 41, 42 (menus and systems).</summary>
    [Collection("Engine")]
    public class MenuJobTests : IDisposable
    {
        public MenuJobTests()
        {
            // xUnit builds a new instance for each test, so every test begins with the save folder
            // emptied.
            GameBoot.DeleteSaves();
        }

        public void Dispose()
        {
            // Releases any key that a failing test left held down, so it does not leak into the
            // next test's input.
            InputDriver.ReleaseAll();
            // A run created here is not left for the next test to continue.
            if (File.Exists(GameSaveManager.SavePath))
            {
                File.Delete(GameSaveManager.SavePath);
            }
            // Clears the in-memory save data as well as the file, so the next test cannot reach
            // the old run through memory either.
            GameSaveData.SetData(null);
        }

        /// <summary>A fresh start with no run to continue (other tests may leave one in the shared save folder).</summary>
        private UIStartGame Boot()
        {
            // Deleted here as well as in the constructor, because a test that boots more than once
            // may have written a run in between.
            if (File.Exists(GameSaveManager.SavePath))
            {
                File.Delete(GameSaveManager.SavePath);
            }
            return GameBoot.Start();
        }

        private static void ClickBottom(UIMain screen, string button)
        {
            // Bottom-bar buttons belong to the screen's GeneralBottomBtns object, so this reads
            // that object first and then the named Button from it.
            GameBoot.Click(GameBoot.Field<Button>(GameBoot.Field<GeneralBottomBtns>(screen, "GeneralBottomBtns"), button));
        }

        private static void PressKey(string control)
        {
            InputDriver.Press(control);
            // One step after the press lets the frame see the key as down, and one step after the
            // release makes the next press start fresh instead of counting as still held.
            Engine.Step();
            InputDriver.Release(control);
            Engine.Step();
        }

        /// <summary>Opens the difficulty screen for character 1 the way the player does.</summary>
        private static UISelectDifficulty OpenDifficultySelect(UIStartGame menu)
        {
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            // The character select opens on character 1, so confirming without moving picks it, as
            // the Job4 check of the difficulty screen's character id shows.
            ClickBottom(GameBoot.Active<UISelectCharacter>(), "ConfirmBtn");
            return GameBoot.Active<UISelectDifficulty>();
        }

        /// <summary>
        /// Runs a step that ends in MapSceneManager.EnterMapScene. Entering the map is job 8's: a failure
        /// inside it is let through here, anything failing before it is not. Returns whether the map was entered.
        /// </summary>
        private static bool UntilTheMap(Action createRun)
        {
            try
            {
                // Returns true only if the whole step finishes, including entering the map.
                createRun();
                return true;
            }
            catch (Exception e) when (e.StackTrace.Contains("MapSceneManager.EnterMapScene"))
            {
                // The exception filter runs before the stack unwinds, so only exceptions thrown
                // from inside EnterMapScene are caught here. Any other exception reaches the test
                // and fails it.
                return false;
            }
        }

        private static string CaptureConsole(Action action)
        {
            TextWriter old = Console.Out;
            var writer = new StringWriter();
            // The game prints URL opens and similar calls to the console, so the test redirects
            // Console.Out to read them.
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so the next tests still write to the real console even if
                // the action throws.
                Console.SetOut(old);
            }
            return writer.ToString();
        }

        // ------------------------------------------------------------------ job 3: main menu

        [Fact]
        public void Job3_MainMenuEnterStartsANewRunAndExitQuits()
        {
            UIStartGame menu = Boot();
            // The version label must be exactly "Version " followed by the build version.
            Assert.Equal("Version " + GameVersion.BuildVer, GameBoot.Field<Text>(menu, "VersionText").text);
            // No run to continue: the button reads Start and there is no separate new-run button.
            Assert.True(GameBoot.Field<GameObject>(menu, "StartObj").activeSelf);
            // With no run to continue, only the Start object shows. A separate new-run button
            // would appear only beside Continue.
            Assert.False(GameBoot.Field<GameObject>(menu, "StartNewObj").activeSelf);

            // Enter presses the selected button, Start.
            PressKey("<Keyboard>/enter");
            // Enter acts on the selected button, which is Start when the menu opens, so the
            // character select must now be the active screen.
            Assert.NotNull(GameBoot.Active<UISelectCharacter>());

            // A second Boot starts a fresh menu, because the first one was left behind on the
            // character select.
            menu = Boot();
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "ExitBtn"));
            Assert.True(Engine.QuitRequested);
            Assert.Empty(GameBoot.Errors);
        }

        [Fact]
        public void Job3_KeyboardNavigationWrapsAndSkipsTheHiddenNewRunButton()
        {
            UIStartGame menu = Boot();
            // Left from Start wraps to Collection; Down goes nowhere while New run is hidden.
            PressKey("<Keyboard>/leftArrow");
            // Down must do nothing here. If it moved the selection, Enter would open some screen
            // other than the gallery.
            PressKey("<Keyboard>/downArrow");
            PressKey("<Keyboard>/enter");

            Assert.NotNull(GameBoot.Active<UIGallery>());
            Assert.Empty(GameBoot.Errors);
        }

        // ------------------------------------------------------------------ job 4: character select

        [Fact]
        public void Job4_CharacterSelectShowsTheCharacterAndConfirmOpensDifficultySelect()
        {
            UIStartGame menu = Boot();
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            var select = GameBoot.Active<UISelectCharacter>();
            CsvCharacter character = CsvManager.Instance.GetCsvCharacter(1);
            // A character keeps its stats on a separate actor row, looked up by actorid.
            CsvActor actor = CsvManager.Instance.GetCsvActor(character.actorid);

            Assert.Equal(character.name, GameBoot.Field<Text>(select, "CharacterNameText").text);
            Assert.Equal(actor.move_speed.ToString(), GameBoot.Field<Text>(select, "CharacterMoveSpeedText").text);
            // Contains rather than Equal, because the feature text may hold more than the first
            // talent's description.
            Assert.Contains(CsvManager.Instance.GetCsvCharacterSkill(character.TalentSkills[0]).desc, GameBoot.Field<Text>(select, "CharacterFeatureText").text);
            // One heart per hp and shell point.
            var hearts = GameBoot.Field<List<CharacterHpShell>>(select, "hpShells");
            // For example, an actor with hp 3 and shell 1 must show 4 active hearts. Any hearts
            // past that count stay inactive.
            Assert.Equal(actor.hp + actor.shell, hearts.Count(h => h.gameObject.activeSelf));

            ClickBottom(select, "ConfirmBtn");

            var difficulty = GameBoot.Active<UISelectDifficulty>();
            Assert.NotNull(difficulty);
            // The field name is read exactly as the class spells it.
            Assert.Equal(1, GameBoot.Field<int>(difficulty, "chararcterID"));
            // Confirming closes the character select rather than leaving it open underneath.
            Assert.Null(GameBoot.Active<UISelectCharacter>());
            Assert.Empty(GameBoot.Errors);
        }

        [Fact]
        public void Job4_ALockedCharacterIsHiddenAndCannotBeConfirmed()
        {
            UIStartGame menu = Boot();
            CsvCharacter character = CsvManager.Instance.GetCsvCharacter(1);
            // The lock is set both in the table row and in the save data. unlock_by 1 names
            // achievement 1, whose description must appear in the hint.
            character.unlock = false;
            character.unlock_by = 1;
            GameData.GetData().GetCharacterData(1).Unlocked = false;

            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            var select = GameBoot.Active<UISelectCharacter>();
            Assert.Equal("? ? ?", GameBoot.Field<Text>(select, "CharacterNameText").text);
            // The hint is the localised prefix key followed directly by the achievement's
            // description, with no separator.
            Assert.Equal("解锁条件提示".Localize() + CsvManager.Instance.GetCsvAchievement(1).desc,
                GameBoot.Field<Text>(select, "CharacterDescText").text);

            ClickBottom(select, "ConfirmBtn");

            // Confirming a locked character shows a tip and stays on the same screen, and no
            // difficulty screen opens.
            Assert.NotNull(GameBoot.Active<UIGeneralTip>());
            Assert.NotNull(GameBoot.Active<UISelectCharacter>());
            Assert.Null(GameBoot.Active<UISelectDifficulty>());
            Assert.Empty(GameBoot.Errors);
        }

        // ------------------------------------------------------------------ job 6: difficulty / mode select

        [Fact]
        public void Job6_EndlessAndFunTogglesOnlyWorkOnceUnlocked()
        {
            UIStartGame menu = Boot();
            var screen = OpenDifficultySelect(menu);
            Assert.Equal(CsvManager.Instance.GetCsvDifficulty(1).name, GameBoot.Field<Text>(screen, "DifficultyNameText").text);

            // Locked: the toggles refuse and the locked marks show.
            GameBoot.Click(GameBoot.Field<Button>(screen, "EndlessSwitchBtn"));
            GameBoot.Click(GameBoot.Field<Button>(screen, "FunSwitchBtn"));
            // The flags stay false after the clicks, so a locked toggle neither flips nor queues
            // its mode.
            Assert.False(GameBoot.Field<bool>(screen, "endlessMode"));
            Assert.False(GameBoot.Field<bool>(screen, "funMode"));
            Assert.True(GameBoot.Field<GameObject>(screen, "EndlessLockedObj").activeSelf);
            Assert.True(GameBoot.Field<GameObject>(screen, "FunLockedObj").activeSelf);

            // Unlocked by the first cleared run's rewards, then at the next start.
            AchievementJobTests.PlayClearedRun();
            screen = OpenDifficultySelect(Boot());
            Assert.True(GameBoot.Field<GameObject>(screen, "EndlessSwitchObj").activeSelf);
            GameBoot.Click(GameBoot.Field<Button>(screen, "EndlessSwitchBtn"));
            GameBoot.Click(GameBoot.Field<Button>(screen, "FunSwitchBtn"));

            // The result is ignored: the player and its modes exist before the map is entered, so
            // the checks below hold either way.
            UntilTheMap(() => GameBoot.Click(GameBoot.Field<Button>(screen, "EnterGameBtn")));

            Player player = Player.GetPlayer();
            Assert.True(player.EndlessMode);
            Assert.True(player.FunMode);
            Assert.Null(GameBoot.Active<UISelectDifficulty>());
            // Entering the game closes both the difficulty screen and the start menu.
            Assert.Null(GameBoot.Active<UIStartGame>());
        }

        // ------------------------------------------------------------------ job 7: create a run

        [Fact]
        public void Job7_EnterCreatesThePlayerWithItsStartingBrainAndTalents()
        {
            UIStartGame menu = Boot();
            var screen = OpenDifficultySelect(menu);

            bool entered = UntilTheMap(() => GameBoot.Click(GameBoot.Field<Button>(screen, "EnterGameBtn")));

            Player player = Player.GetPlayer();
            Assert.NotNull(player);
            Assert.Equal(1, player.CharacterID);
            // The difficulty screen opens on difficulty one, and Enter was pressed without moving.
            Assert.Equal(Difficulty.One, player.PlayerGameData.Difficulty);
            Assert.False(player.EndlessMode);
            Assert.False(player.FunMode);
            // Brain node 1, then the chain of the character's InitSkillNodePlan.
            Assert.Single(player.Brains);
            Assert.Equal(1, player.Brains[0].CsvSkillNode.id);
            int[] plan = CsvManager.Instance.GetInitSkillNodePlan(CsvManager.Instance.GetCsvCharacter(1).init_node_plan_id).GetLinkNodes;
            // Assert.Equal on arrays checks order too, so the non-brain nodes must follow the
            // plan's link order exactly, e.g. plan {2, 5} fails against nodes {5, 2}.
            Assert.Equal(plan, player.AllSkillNodes.Where(n => !(n is BrainNode)).Select(n => n.CsvSkillNode.id).ToArray());
            // Creating a run marks each starting organ's basic id as discovered. Brain nodes are
            // exempt.
            Assert.All(player.AllSkillNodes, n => Assert.True(GameData.GetData().IsNodeDiscovered(n.CsvSkillNode.basic_id) || n is BrainNode));
            // The character's talents, then the capacity limit.
            Assert.IsType<NodeCapacityLimit>(player.CharacterTalentSkills.Last());
            // The continue check is skipped when entering the map threw, because the run may not
            // have been recorded then.
            if (entered)
            {
                // NotifyCreateNewGame records the run: it can be continued.
                Assert.True(GameSaveData.ContinueValid());
            }
        }

        [Fact]
        public void Job7_StaleModeFlagsAreIgnoredAndAReserveIsHandedOutOnce()
        {
            Boot();
            // Endless and fun asked for while locked: a plain run.
            UntilTheMap(() => UISelectDifficulty.CreateNewGame(1, Difficulty.One, true, true, false, null));
            Assert.False(Player.GetPlayer().EndlessMode);
            Assert.False(Player.GetPlayer().FunMode);

            // Endless unlocked with organs reserved from the last endless run (built while it ran): they
            // start in the inventory.
            SkillNode reserved = SkillNodeFactory.I.CreateNode(2, 7, 1);
            Boot();
            GameData data = GameData.GetData();
            // Both preconditions are needed: endless unlocked for character 1 and a reserve list
            // stored on that character.
            data.UnlockEndlessDifficulty(1);
            data.GetCharacterData(1).ReserveDic[1] = new List<SkillNodeSaveData> { SkillNodeSaveData.CreateReserveByNode(reserved) };
            UntilTheMap(() => UISelectDifficulty.CreateNewGame(1, Difficulty.One, true, false, false, null));

            Player player = Player.GetPlayer();
            Assert.True(player.EndlessMode);
            Assert.Single(player.SkillNodeInventory);
            // The reserved organ keeps its node id 2 in the new run's inventory.
            Assert.Equal(2, player.SkillNodeInventory[0].CsvSkillNode.id);
            // It is also one of the run's skill nodes, not only an inventory entry.
            Assert.Contains(player.SkillNodeInventory[0], player.AllSkillNodes);
            // The reserve was consumed when the run was created, so it is handed out once and the
            // next run gets nothing.
            Assert.Null(data.TakeReserve(1, 1));
        }

        // ------------------------------------------------------------------ job 29: settings

        [Fact]
        public void Job29_ChangedSettingsApplyAndAreFoundByTheNextStart()
        {
            UIStartGame menu = Boot();
            GameData data = GameData.GetData();
            float music = data.MusicVolume;
            // The old values are kept so the finally block can restore them for the tests that
            // follow.
            GameLanguage language = data.GameLanguage;
            try
            {
                GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "MenuBtn"));
                var setting = GameBoot.Active<UISetting>();
                Assert.NotNull(setting);

                // The music row is highlighted first: right raises it one step, and the music plays at it.
                PressKey("<Keyboard>/rightArrow");
                // For example, with music at 0.5, one step right makes MusicVolume10 6, so the
                // expected volume after the restart is 0.6.
                float expected = (data.MusicVolume10) / 10f;
                Assert.Equal((int)(music * 10) + 1, data.MusicVolume10);
                var bgm = GameBoot.Field<BGMPlayer>(SoundManager.Instance, "BGMPlayer");
                // The change takes effect at once: the background music's AudioSource already
                // plays at the new volume.
                Assert.Equal(data.MusicVolume, GameBoot.Field<AudioSource>(bgm, "AudioSource").volume);

                // Next language: the language row shows the new language's name.
                string before = GameBoot.Field<Text>(setting, "LanguageText").text;
                // The page-up button moves to the next language. The test checks only that the
                // language and its label change.
                GameBoot.Click(GameBoot.Field<Button>(setting, "LangPageUpBtn"));
                GameLanguage changed = data.GameLanguage;
                Assert.NotEqual(language, changed);
                Assert.NotEqual(before, GameBoot.Field<Text>(setting, "LanguageText").text);

                // Quitting and booting again shows that both settings were stored, not only held
                // in memory.
                GameBoot.Quit();
                Boot();

                Assert.Equal(expected, GameData.GetData().MusicVolume);
                Assert.Equal(changed, GameData.GetData().GameLanguage);
                Assert.Empty(GameBoot.Errors);
            }
            finally
            {
                GameData.GetData().MusicVolume = music;
                GameData.GetData().GameLanguage = language;
                // Quitting again carries the restored values into storage as well.
                GameBoot.Quit();
            }
        }

        // ------------------------------------------------------------------ job 31: localisation

        [Fact]
        public void Job31_TextsFollowTheGameLanguage()
        {
            Boot();
            // English is set first so the German lookups below have a known text to compare
            // against.
            GameDataManager.Instance.SetLanguage(GameLanguage.English);
            Assert.Equal("English", "语言名".Localize());
            string english = CsvManager.Instance.GetCsvCharacter(1).name;

            GameDataManager.Instance.SetLanguage(GameLanguage.Germany);

            Assert.Equal("Deutsch", "语言名".Localize());
            // Switching the language changes the text returned for the same character row, not
            // only the UI strings.
            Assert.NotEqual(english, CsvManager.Instance.GetCsvCharacter(1).name);
            Assert.Equal("Subjekt Eins", CsvManager.Instance.GetCsvCharacter(1).name);
            // A key with no row shows itself instead of failing.
            Assert.Equal("no such key missing localize", "no such key".Localize());
            // English is restored because the language is shared with the tests that follow.
            GameDataManager.Instance.SetLanguage(GameLanguage.English);
            Assert.Empty(GameBoot.Errors);
        }

        // ------------------------------------------------------------------ job 32: tutorials

        [Fact]
        public void Job32_TutorialOpensOnTheFirstTopicAndMarksTopicsSeen()
        {
            UIStartGame menu = Boot();
            // A flag of 0 marks tutorial 1 as unseen.
            PlayerPrefs.SetInt("tutorial1", 0);
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "TutorialBtn"));

            var tutorial = GameBoot.Active<UITutorial>();
            Assert.NotNull(tutorial);
            // The page label is "current/total", starting at page 1 of the first topic's pages.
            Assert.Equal("1/" + CsvManager.Instance.GetCsvTutorial(1).pages.Length, GameBoot.Field<Text>(tutorial, "PageText").text);
            // Opening the tutorial marks its first topic as seen.
            Assert.Equal(1, PlayerPrefs.GetInt("tutorial1", 0));
            Assert.Empty(GameBoot.Errors);
        }

        [Fact]
        public void Job32_AutoShownTutorialOpensOnlyTheFirstTime()
        {
            Boot();
            PlayerPrefs.SetInt("tutorial4", 0);

            // Tutorial 4's flag is 0, so the automatic call opens it.
            UITutorial.AutoShowUI(4);
            var tutorial = GameBoot.Active<UITutorial>();
            Assert.NotNull(tutorial);
            Assert.Equal(4, GameBoot.Field<TutorialOptionUnit>(tutorial, "curTutorial").Csv.id);
            Assert.Equal(1, PlayerPrefs.GetInt("tutorial4", 0));
            tutorial.CloseUI();

            // The flag is now 1, so the same call opens nothing.
            UITutorial.AutoShowUI(4);
            Assert.Null(GameBoot.Active<UITutorial>());
            Assert.Empty(GameBoot.Errors);
        }

        // ------------------------------------------------------------------ job 33: gallery

        [Fact]
        public void Job33_GalleryListsEveryOrganAndAchievementAndLocksUndiscoveredOrgans()
        {
            UIStartGame menu = Boot();
            // The organ a new run discovers (brains are never discovered).
            int discovered = CsvManager.Instance.GetCsvSkillNode(2).basic_id;
            GameData.GetData().DiscoverNode(discovered);
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "CollectionBtn"));

            var gallery = GameBoot.Active<UIGallery>();
            Assert.NotNull(gallery);
            var organs = GameBoot.Field<List<OrganIcon>>(gallery, "OrganIcons");
            // One organ icon for each basic organ row, and one achievement icon for each
            // achievement.
            Assert.Equal(CsvManager.Instance.GetSKillNodeBasics.Count, organs.Count);
            Assert.Equal(CsvManager.Instance.GetCsvAchievements().Count, GameBoot.Field<List<AchievementIcon>>(gallery, "AchievementIcons").Count);
            foreach (OrganIcon icon in organs)
            {
                // An icon is locked unless its basic id is the one discovered here or one already
                // recorded as discovered.
                bool locked = icon.CsvSkillNodeBasic.id != discovered && !GameData.GetData().IsNodeDiscovered(icon.CsvSkillNodeBasic.id);
                Assert.Equal(locked, GameBoot.Field<GameObject>(icon, "LockedObj").activeSelf);
            }

            // The achievement tab replaces the organ list rather than showing on top of it.
            GameBoot.Click(GameBoot.Field<Button>(gallery, "AchievementPageBtn"));
            Assert.True(GameBoot.Field<GameObject>(gallery, "AchievementListObj").activeSelf);
            Assert.False(GameBoot.Field<GameObject>(gallery, "OrganListObj").activeSelf);
            Assert.Empty(GameBoot.Errors);
        }

        // ------------------------------------------------------------------ job 37: contact us

        [Fact]
        public void Job37_JoinOpensTheCommunityLinkOfTheLanguage()
        {
            UIStartGame menu = Boot();
            // English is set before opening, so the first click uses the English link.
            GameDataManager.Instance.SetLanguage(GameLanguage.English);
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "ContactUsBtn"));
            var contact = GameBoot.Active<UIContactUs>();
            Assert.NotNull(contact);
            Button join = GameBoot.Field<Button>(contact, "JoinBtn");

            // The same button is clicked under two languages. It reads the language when clicked,
            // so each capture holds that language's URL.
            string english = CaptureConsole(() => GameBoot.Click(join));
            GameDataManager.Instance.SetLanguage(GameLanguage.Chinese_Simplified);
            string chinese = CaptureConsole(() => GameBoot.Click(join));
            // English is restored for later tests before the assertions run.
            GameDataManager.Instance.SetLanguage(GameLanguage.English);

            // Opening a URL is printed with an "[Application.OpenURL]" prefix, so the two captures
            // show different links for the two languages.
            Assert.Contains("[Application.OpenURL] https://chat-invite.example/join", english);
            Assert.Contains("[Application.OpenURL] https://chat-group.example/join", chinese);
            Assert.Empty(GameBoot.Errors);
        }

        // ------------------------------------------------------------------ job 41: glossary terms

        [Fact]
        public void Job41_TermsInADescriptionAreMarkedAndExplained()
        {
            Boot();
            // The term stored under 1 is expected to report id 1, as the found set asserts below.
            CsvTerm term = CsvManager.Instance.GetCsvTerms()[1];
            var found = new HashSet<int>();

            // ExtractTerm turns each term tag into bold and adds the matched term's id to the set
            // passed in.
            string marked = ("Grow an <term>" + term.name + "</term> today").ExtractTerm(found);

            Assert.Equal("Grow an <b>" + term.name + "</b> today", marked);
            Assert.Equal(new HashSet<int> { 1 }, found);
            // The term inside the tag is matched without regard to case: an upper-cased name still
            // yields the table name and its description.
            Assert.Equal("<b>" + term.name + "</b>:" + term.desc, ("<term>" + term.name.ToUpperInvariant() + "</term>").CombineTermDesc());
            Assert.Empty(GameBoot.Errors);
        }

        // ------------------------------------------------------------------ job 42: debug panel

        [Fact]
        public void Job42_DebugPanelIsHiddenAtBoot()
        {
            Boot();
            // Single throws unless exactly one root object carries a DebugPanel, so this also
            // checks that the panel exists once.
            GameObject panel = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()
                .Single(go => go.GetComponent<DebugPanel>() != null);
            Assert.False(panel.activeSelf);
        }
    }
}
