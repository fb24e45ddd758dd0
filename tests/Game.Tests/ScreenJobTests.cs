/*
 * Drives the game's screens from a booted start menu through real button clicks and simulated key
 * presses, then checks what each screen shows. The tests share on-disk and in-memory save state
 * through GameSaveManager and GameData, so Dispose deletes the save file and clears the loaded
 * data after each test. EnterRun is the common path into a level: start, confirm the character,
 * enter the difficulty, then step until the battle is live. Most checks end with NoErrors, which
 * fails on any error the game logged during the test.
 */
using System;
using System.IO;
using System.Linq;
using Dradavio;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Screens reached from the start menu that rest on their placeholder prefabs' parts: the settings bars, the
    /// gallery's organ detail, the summary's inventory view, the workshop's component and organ details, the character
    /// preview.
    /// </summary>
    public class ScreenJobTests : IDisposable
    {
        public void Dispose()
        {
            // Releases any key a failed test left held, so it does not carry over into the next
            // test's input.
            InputDriver.ReleaseAll();
            // A run created here is not left for the next test to continue.
            if (File.Exists(GameSaveManager.SavePath))
            {
                File.Delete(GameSaveManager.SavePath);
            }
            // Clears the in-memory save as well, so the next boot does not reuse this run.
            GameSaveData.SetData(null);
        }

        private static void NoErrors()
        {
            // Only the first three errors go into the failure message, which keeps it short.
            Assert.True(GameBoot.Errors.Count == 0, string.Join("\n", GameBoot.Errors.Take(3)));
        }

        /// <summary>Start, confirm the character, enter the selected difficulty; stepped until the battle runs.</summary>
        private static Player EnterRun(UIStartGame menu)
        {
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            GameBoot.Click(MenuRun.BottomBtn(GameBoot.Active<UISelectCharacter>(), "ConfirmBtn"));
            GameBoot.Click(GameBoot.Field<Button>(GameBoot.Active<UISelectDifficulty>(), "EnterGameBtn"));
            // The battle counts as running once the combat screen is active, time is no longer
            // frozen and the player is placed in the map's actor dictionary; this gives up after
            // 600 steps.
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UICombatStage>() != null && !GameDriver.I.TimeFreeze
                && MapSceneManager.CurMapScene.ActorDic.ContainsKey(Player.GetPlayer()), 600), "the battle did not start");
            return Player.GetPlayer();
        }

        // ---- settings: each volume bar ----

        [Fact]
        public void EachSettingsBarStepsOnlyItsOwnValueWithinItsRangeAndTheNextStartFindsIt()
        {
            UIStartGame menu = MenuRun.Boot();
            GameData data = GameData.GetData();
            // Captures the starting values so the finally block can restore the two bars this test
            // changes.
            float music = data.MusicVolume, se = data.SEVolume, alpha = data.EffectAlpha;
            try
            {
                GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "MenuBtn"));
                var setting = GameBoot.Active<UISetting>();
                foreach (string name in new[] { "SoundEffectBar", "EffectAlphaBar" })
                {
                    var bar = GameBoot.Field<VolumeBar>(setting, name);
                    // own is re-read after every click, while other is a snapshot taken before the
                    // bar is touched.
                    Func<float> own = () => name == "SoundEffectBar" ? data.SEVolume : data.EffectAlpha;
                    float other = name == "SoundEffectBar" ? data.EffectAlpha : data.SEVolume;
                    // Its fourth step icon sets 0.4; its arrows then stop at 1 and at 0, and raise it again from 0.
                    GameBoot.Click(GameBoot.Field<Transform>(bar, "IconsTrans").GetChild(3).GetComponent<DradavioButton>());
                    Assert.Equal(0.4f, own());
                    // Twelve clicks are more than the six steps from 0.4 up to 1, so the extra
                    // clicks check that the value clamps at 1.
                    for (int i = 0; i < 12; i++)
                    {
                        GameBoot.Click(GameBoot.Field<Button>(bar, "RightBtn"));
                    }
                    Assert.Equal(1f, own());
                    // From 1, ten clicks reach 0 and the remaining two check that it stops there.
                    for (int i = 0; i < 12; i++)
                    {
                        GameBoot.Click(GameBoot.Field<Button>(bar, "LeftBtn"));
                    }
                    Assert.Equal(0f, own());
                    // From 0, a single step right must give 0.1.
                    GameBoot.Click(GameBoot.Field<Button>(bar, "RightBtn"));
                    Assert.Equal(0.1f, own());
                    // The music bar is never touched, and the other bar keeps its snapshot value.
                    Assert.Equal(music, data.MusicVolume);
                    Assert.Equal(other, name == "SoundEffectBar" ? data.EffectAlpha : data.SEVolume);
                }

                // Quitting and booting again checks that the 0.1 values are kept and loaded by the
                // next start.
                GameBoot.Quit();
                MenuRun.Boot();

                Assert.Equal(0.1f, GameData.GetData().SEVolume);
                Assert.Equal(0.1f, GameData.GetData().EffectAlpha);
                Assert.Equal(music, GameData.GetData().MusicVolume);
                NoErrors();
            }
            finally
            {
                // Restores the changed values before the final Quit, since the earlier
                // Quit-and-Boot shows that values set before quitting are the ones the next boot
                // finds.
                GameData.GetData().SEVolume = se;
                GameData.GetData().EffectAlpha = alpha;
                GameBoot.Quit();
            }
        }

        // ---- gallery: a discovered organ's detail ----

        [Fact]
        public void SelectingAnOrganDiscoveredInTheRunShowsItsDetailInTheGalleryOpenedFromThePauseMenu()
        {
            // A run discovers its starting organs; Escape pauses, Down and Enter pick the pause menu's Gallery.
            Player p = EnterRun(MenuRun.Boot());
            // Takes the first organ that is not a brain.
            SkillNode organ = p.AllSkillNodes.First(n => !(n is BrainNode));
            // Each key is stepped once while held and once after release, so the game sees it as
            // one separate press.
            foreach (string key in new[] { "<Keyboard>/escape", "<Keyboard>/downArrow", "<Keyboard>/enter" })
            {
                InputDriver.Press(key);
                Engine.Step();
                InputDriver.Release(key);
                Engine.Step();
            }
            var gallery = GameBoot.Active<UIGallery>();
            // Single fails the test if the gallery has no icon for the organ's basic_id or has
            // more than one.
            var icon = GameBoot.Field<System.Collections.Generic.List<OrganIcon>>(gallery, "OrganIcons")
                .Single(i => i.CsvSkillNodeBasic.id == organ.CsvSkillNode.basic_id);

            GameBoot.Click(GameBoot.Field<Button>(icon, "IconBtn"));

            var info = GameBoot.Field<SkillNodeInfoUnit>(gallery, "SkillNodeInfoUnit");
            Assert.True(info.gameObject.activeSelf);
            Assert.Equal(organ.CsvSkillNode.basic_id, info.CsvSkillNode.basic_id);
            // The organ's name must appear on one of the name texts that is actually visible.
            Assert.Contains(GameBoot.Field<Text[]>(info, "TextNames"), t => t.gameObject.activeSelf && t.text == info.CsvSkillNode.name);
            NoErrors();
        }

        // ---- summary: the run's organs ----

        [Fact]
        public void SummaryInventoryButtonShowsTheRunsOrgans()
        {
            Player p = EnterRun(MenuRun.Boot());
            // The broadcaster is fetched before the kill, while the player's actor is still in the
            // map.
            var clip = MapSceneManager.CurMapScene.ActorDic[p].GetComponentInChildren<AnimationDradavio.ActorAnimationStateEventBroadcast>();
            // The damage is more than all of the player's HP and shell layers combined, so the hit
            // is always lethal.
            DamageCalc.Excute(null, p, p.HP + p.Shell + p.TempShell + 1000);
            // The death clip's event (the stand-in animator plays no clip events).
            clip.EvokeFailUI();
            UIGameResult result = GameBoot.Active<UIGameResult>();
            // Waits up to 300 steps for the hint that the result screen can be dismissed.
            Assert.True(GameBoot.RunUntil(() => GameBoot.Field<GameObject>(result, "HintObj").activeSelf, 300), "no hint");
            InputDriver.Press("<Keyboard>/enter");
            Engine.Step();
            InputDriver.Release("<Keyboard>/enter");
            var summary = GameBoot.Active<UISummary>();

            GameBoot.Click(MenuRun.BottomBtn(summary, "InventoryBtn"));

            var view = GameBoot.Active<UISkillViewOnly>();
            Assert.NotNull(view);
            // Both sides are sorted by id and brains are left out, so icon order on screen does
            // not matter.
            Assert.Equal(p.AllSkillNodes.Where(n => !(n is BrainNode)).OrderBy(n => n.CsvSkillNode.id),
                view.SkillNodeIcons.Select(i => i.SkillNode).OrderBy(n => n.CsvSkillNode.id));
            NoErrors();
        }

        // ---- character select: the preview ----

        [Fact]
        public void CharacterSelectShowsTheCharactersPreview()
        {
            UIStartGame menu = MenuRun.Boot();

            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));

            // Character 1 must have exactly one unit on the screen.
            var unit = GameBoot.Active<UISelectCharacter>().GetComponentsInChildren<SelCharacterUnit>().Single(u => u.CID == 1);
            var preview = GameBoot.Field<GameObject>(unit, "OrganObj");
            Assert.NotNull(preview);
            // The preview object must sit directly under the unlock image.
            Assert.Same(GameBoot.Field<Image>(unit, "UnLockActorImg").transform, preview.transform.parent);
            NoErrors();
        }

        // ---- workshop: a component's detail ----

        [Fact]
        public void AComponentsDetailOpensFromTheWorkshop()
        {
            UIStartGame menu = MenuRun.Boot();
            bool waiting = false;
            // The handler is subscribed before the run starts, so the level's end cannot be
            // missed.
            EventHub.I.OnWaitForNextLevel += () => waiting = true;
            Player p = EnterRun(menu);
            Assert.True(GameBoot.RunUntil(() => waiting, 3600), "the first level did not end");
            // The loot review and organ picks, then the lobby.
            for (int i = 0; GameBoot.Active<UILobby>() == null && i < 5; i++)
            {
                // The cast makes the ?? expression a UIMain; each screen is then advanced with its
                // own button.
                UIMain screen = (UIMain)GameBoot.Active<UILevelReward>() ?? GameBoot.Active<UISelectSkillNodeReward>();
                GameBoot.Click(MenuRun.BottomBtn(screen, screen is UILevelReward ? "ContinueBtn" : "ConfirmBtn"));
            }
            var btn = GameBoot.Field<LobbyBtn>(GameBoot.Active<UILobby>(), "WorkshopBtn");
            // The button is hovered before it is clicked, the way a pointer would reach it.
            btn.OnPointerEnter(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            GameBoot.Click(GameBoot.Field<Button>(btn, "Button"));
            var workshop = GameBoot.Active<UISkillWorkshop>();
            // The starting trigger, dragged off the brain with its effector under it, becomes a component.
            SkillNode trigger = p.Brains[0].GetChildNode[0];
            workshop.DisconnectSkillNode(workshop.SkillNodeIcons.First(u => u.SkillNode == trigger), false);
            NodeComponentUnit unit = workshop.InventoryComponentUnits.Single(u => u.SkillNode == trigger);

            GameBoot.Click(GameBoot.Field<Button>(unit, "DescBtn"));

            var detail = GameBoot.Active<UINodeComponentDetail>();
            Assert.NotNull(detail);
            // The detail must list the trigger first, then its first non-empty child.
            Assert.Equal(new[] { trigger, trigger.GetChildNode.First(c => !c.IsEmpty()) }, detail.SkillNodeIcons.Select(i => i.SkillNode));
            NoErrors();
        }

        // ---- workshop: an organ's detail with its last wave's damage (selecting the organ shows its detail) ----

        [Fact]
        public void AnOrgansDetailInTheWorkshopShowsTheDamageItDealtInTheLastWave()
        {
            Player p = OrganJobTests.StartBattle();
            SkillNode projectile = OrganJobTests.StartProjectile(p);
            // Fights until the projectile has recorded damage for the current wave, so the
            // workshop has a last-wave sum to show.
            Assert.True(OrganJobTests.FightUntil(p, () => projectile.LastWaveDamageSum > 0), "no damage dealt");
            MenuRun.UntilWaitingForNextLevel();
            // The lambda runs in the next level's lobby.
            MenuRun.NextLevel(lobby =>
            {
                MenuRun.ClickLobbyBtn(lobby, "WorkshopBtn");
                var workshop = GameBoot.Active<UISkillWorkshop>();
                GameBoot.Click(GameBoot.Field<Button>(workshop.SkillNodeIcons.First(u => u.SkillNode == projectile), "IconBtn"));

                var rows = GameBoot.Field<SkillNodeInfoUnit>(workshop, "SkillNodeInfoUnit").GetComponentsInChildren<ItemSkillnodeProperty>();
                // Matches the property row by the display name of the damage_sum property.
                Assert.Contains(rows, r => GameBoot.Field<Text>(r, "Textname").text == CsvManager.Instance.GetCsvSkillNodeProperty("damage_sum").name);
                // Closes the workshop before the lobby callback returns.
                GameBoot.Click(GameBoot.Field<Button>(workshop, "CloseBtn"));
            });
            NoErrors();
        }
    }
}
