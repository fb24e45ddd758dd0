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
    /// <summary>
    /// Faults seen in play, each run from the start menu as a player does: character select's
    /// Return, a level's first wave at 0 ms, the shop's extra HP, continuing a cleared run at its summary; later
    /// runs in one session on other difficulties, a stacking buff fired past its cap; dying among the enemies, the
    /// shop's texts, Legendary, a supply picked up, the reward screens' beam and character 2.
    /// Each ends with no error logged and no bug report filed.
    /// </summary>
    public class PlayFaultJobTests : IDisposable
    {
        private static string ErrorFolder => Path.Combine(Application.persistentDataPath, "Error");

        private readonly string[] reportsBefore;

        public PlayFaultJobTests()
        {
            GameBoot.DeleteSaves();
            reportsBefore = Reports();
        }

        public void Dispose()
        {
            GameBoot.DeleteSaves();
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

        /// <summary>
        /// Steps the battle with the player standing still until done: each enemy that reaches it (chasers stop at
        /// their attack range, 1) touches it. The stand-in physics raises no contacts, so the test delivers each to
        /// the player's own trigger handler while the player is not phased (its ghost layer meets no enemy).
        /// </summary>
        private static bool StandAmongTheEnemies(Player p, Func<bool> done, int maxFrames)
        {
            return GameBoot.RunUntil(() =>
            {
                ActorObj me = OrganJobTests.ObjOf(p);
                foreach (var enemy in me == null ? new() : MapSceneManager.CurMapScene.ActorDic.Where(kv => kv.Key.Csv.team == 2).ToList())
                {
                    if (!p.IsGhost && Vector2.Distance(enemy.Key.Pos.ToV2(), p.Pos.ToV2()) <= 1.5f)
                    {
                        me.OnTriggerEnter2D(enemy.Value.GetActorCollider);
                    }
                }
                return done();
            }, maxFrames);
        }

        // HP in hearts (a touch takes one). On Difficulty 2 the first level's enemies reach the player
        // near its end; the boss level's waves kill it; its death clip (called by the test: the stand-in animator
        // plays no clip events) shows the loss, then the summary.
        [Fact]
        public void APlayerStandingAmongTheEnemiesOnDifficulty2DiesAndTheRunEndsAtTheLossAndItsSummary()
        {
            MenuRun.Boot();
            Player p = MenuRun.Enter(right: 1);
            bool waiting = false;
            EventHub.I.OnWaitForNextLevel += () => waiting = true;
            AnimationDradavio.ActorAnimationStateEventBroadcast clip = null;
            EventHub.I.OnActorDied += (a, by, node) => clip ??= a == p ? OrganJobTests.ObjOf(p).GetComponentInChildren<AnimationDradavio.ActorAnimationStateEventBroadcast>() : null;
            Assert.True(StandAmongTheEnemies(p, () => waiting || p.IsDead(), 60 * 11), "level 3 did not end");
            if (!p.IsDead())
            {
                MenuRun.NextLevel();
                Assert.Equal(4, p.CurLevelID);
                Assert.True(StandAmongTheEnemies(p, () => p.IsDead(), 60 * 60), "the player did not die in the boss level");
            }
            clip.EvokeFailUI();

            UIGameResult result = GameBoot.Active<UIGameResult>();
            Assert.True(GameBoot.Field<GameObject>(result, "LoseObj").activeSelf);
            Assert.True(GameBoot.RunUntil(() => GameBoot.Field<GameObject>(result, "HintObj").activeSelf, 300), "no hint");
            GameBoot.Click(GameBoot.Field<Button>(result, "BgBtn"));
            Assert.NotNull(GameBoot.Active<UISummary>());
            Assert.False(p.Cleared);
            NoErrorNoReport();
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

        /// <summary>A new run's first level played to its end, the loot review and organ picks confirmed, the lobby's Shop.</summary>
        private static UIShop ShopAfterTheFirstLevel()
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
            MenuRun.ClickLobbyBtn(GameBoot.Active<UILobby>(), "ShopBtn");
            return GameBoot.Active<UIShop>();
        }

        /// <summary>The shop's row tid selected (a first click selects) and bought, an organ pick confirmed.</summary>
        private static void Buy(UIShop shop, int tid)
        {
            var unit = GameBoot.Field<List<PurchaseContentUnit>>(shop, "purchaseContentUnits").First(u => u.TID == tid);
            if (shop.CurUnit != unit)
            {
                GameBoot.Click(GameBoot.Field<Button>(unit, "UnitBtn"));
            }
            Player p = Player.GetPlayer();
            p.Cell = PlayerManager.I.GetPurchaseCost(p, tid); // cells as LobbyJobTests give them
            GameBoot.Click(MenuRun.BottomBtn(shop, "PurchaseBtn"));
            if (GameBoot.Active<UISelectSkillNodeReward>() is UISelectSkillNodeReward pick)
            {
                GameBoot.Click(MenuRun.BottomBtn(pick, "ConfirmBtn"));
            }
        }

        // The selected purchase's text shows its numbers (Extra HP's value is the heart it adds; move
        // speed's ten-thousandths as a percentage). Extra HP bought between levels, with no map, raises
        // max HP with no error.
        [Fact]
        public void TheShopsPurchaseTextsShowTheirValueAndTotal()
        {
            UIShop shop = ShopAfterTheFirstLevel();
            Player p = Player.GetPlayer();
            Text desc = GameBoot.Field<Text>(shop, "CurPurchaseDescText");
            int maxHp = p.MaxHP;
            Assert.Equal(1, shop.CurUnit.TID);
            Assert.Equal("Max HP +1 (total 0)", desc.text);

            Buy(shop, 1);
            Assert.Equal(maxHp + 1, p.MaxHP);
            Assert.Equal(0, p.Cell);
            Assert.Equal("Max HP +1 (total 1)", desc.text);
            Buy(shop, 3);
            Assert.Equal("Move speed +5% (total 5%)", desc.text);
            NoErrorNoReport();
        }

        // Legendary ("Max out 3 purchases") is earned when the third purchase reaches its max, not by one.
        [Fact]
        public void LegendaryIsEarnedByMaxingOutThreePurchases()
        {
            UIShop shop = ShopAfterTheFirstLevel();
            Dradavio.Achievement.Achievement legendary = Dradavio.Achievement.AchievementManager.Instance.GetAchievement(22);
            Buy(shop, 2); // the organ pick, max 1
            Assert.False(legendary.Finished);

            foreach (int tid in new[] { 1, 1, 1, 3, 3 })
            {
                Buy(shop, tid);
            }
            Assert.False(legendary.Finished);
            Buy(shop, 3);
            Assert.True(legendary.Finished);
            NoErrorNoReport();
        }

        // A supply dropped in battle (the supplies organ on the starting attack trigger) lies on the floor,
        // is pulled to the player and picked up (the contact delivered to its own handler), and heals a heart.
        [Fact]
        public void ASupplyDroppedInBattleIsPickedUpAndHeals()
        {
            Player p = OrganJobTests.BattleWith((OrganJobTests.StartTrigger, 1, 251));
            var supplies = new List<Actor>();
            EventHub.I.OnAddActor += a => { if (a.SuppliesEffectNode != null) supplies.Add(a); };
            // An enemy near fires the trigger; its strike takes a heart.
            Assert.True(OrganJobTests.FightUntil(p, () => supplies.Count > 0, hit: false), "no supply dropped");
            Actor supply = supplies[0];
            int hp = p.HP;
            Assert.True(hp < p.MaxHP);

            Assert.True(GameBoot.RunUntil(() => OrganJobTests.ObjOf(supply) != null && Vector2.Distance(OrganJobTests.ObjOf(supply).transform.position, OrganJobTests.ObjOf(p).transform.position) <= 0.5f, 300), "the supply was not pulled to the player");
            OrganJobTests.ObjOf(supply).OnTriggerEnter2D(OrganJobTests.ObjOf(p).GetActorCollider);
            Engine.Step();
            Assert.Equal(hp + 1, p.HP);
            NoErrorNoReport();
        }

        // The first clear's reward screen shows character 2 with its preview; a clear with character 2
        // names its rewards (the beam is organ 18); then character select shows character 2's preview with no
        // "miss ActorUIShow" line.
        [Fact]
        public void TheRewardScreensShowCharacter2sPreviewAndNameTheBeam()
        {
            var previews = new List<GameObject>();
            AchievementJobTests.PlayClearedRun(onReward: r =>
            {
                if (GameBoot.Field<GameObject>(r, "CharacterRewardObj").activeSelf)
                {
                    previews.Add(GameBoot.Field<GameObject>(GameBoot.Field<SelCharacterUnit>(r, "SelCharacterUnit"), "OrganObj"));
                }
            });
            var names = new List<string>();
            AchievementJobTests.PlayClearedRun(1, r => names.Add(GameBoot.Field<Text>(r, "RewardNameText").text));
            Assert.NotNull(previews.Single());
            Assert.Equal(new[] { "Indirect trigger", "Beam" }, names);

            UIStartGame menu = GameBoot.Start();
            var logs = new List<string>();
            Application.logMessageReceived += (message, stack, type) => logs.Add(message);
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            var unit = GameBoot.Active<UISelectCharacter>().GetComponentsInChildren<SelCharacterUnit>().Single(u => u.CID == 2);
            Assert.NotNull(GameBoot.Field<GameObject>(unit, "OrganObj"));
            Assert.DoesNotContain(logs, l => l.StartsWith("miss ActorUIShow"));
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
        // outlives its duration) by refreshing its oldest batch of layers only, and a burst deals at most 5 layers'
        // damage.
        [Fact]
        public void ABlazeFiredAgainAndAgainStopsAtItsMaxLayers_AndRefreshesItsTime()
        {
            Player p = OrganJobTests.BattleWith((OrganJobTests.StartProjectile, 0, 91), (pl => OrganJobTests.StartProjectile(pl).GetChildNode[0], 0, 201));
            var layers = new List<int>();
            var bursts = new List<int>();
            var firstLayerAt = new Dictionary<BlazeBuff, float>();
            var atCap = new HashSet<BlazeBuff>();
            var pastCap = new HashSet<BlazeBuff>();
            EventHub.I.OnActorBuffAddLayer += (owner, b) =>
            {
                if (b is BlazeBuff blaze)
                {
                    firstLayerAt.TryAdd(blaze, Time.time);
                    layers.Add(blaze.BuffLayer);
                    if (blaze.BuffLayer == 5 && !atCap.Add(blaze))
                    {
                        pastCap.Add(blaze);
                    }
                }
            };
            EventHub.I.OnBuffExplode += b => bursts.Add(GameBoot.Field<int>(b, "consumeLayer"));

            // After an add past the cap, the batches' times left still differ: not every batch was refreshed.
            bool oldestOnly = false;
            Func<BlazeBuff, List<float>> timesLeft = b => GameBoot.Field<List<(string, SkillTaskDataWrap)>>(b, "WrapList")
                .Select(w => b.CheckTaskRemainTime(w.Item1)).ToList();
            Func<bool> outlived = () =>
            {
                oldestOnly |= pastCap.Where(b => b.Attach).Select(timesLeft).Any(t => t.Max() - t.Min() > 0.05f);
                return firstLayerAt.Any(b => b.Key.Attach && Time.time - b.Value > 1.5f);
            };
            Assert.True(OrganJobTests.FightUntil(p, outlived, hit: false) || GameBoot.RunUntil(outlived, 240),
                "no blaze outlived its duration: " + string.Join(",", layers));
            Assert.Equal(5, layers.Max());
            Assert.True(layers.Count(l => l == 5) > 3, "no adds past the cap: " + string.Join(",", layers));
            Assert.True(oldestOnly, "an add past the cap refreshed every batch of layers");
            Assert.NotEmpty(bursts);
            Assert.All(bursts, l => Assert.InRange(l, 1, 5));
            NoErrorNoReport();
        }
    }
}
