using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dradavio;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Battle jobs: entering a map, the timed level loop, the combat HUD, player control, the end of
    /// a battle, the result screen, actors and damage, loot. Runs are made from the start menu (MenuRun):
    /// Difficulty 1 = level 1 (10 s, a wave of actor 2 every 2 s, next level 2: 10 s, last);
    /// Difficulty 2 = level 3 (waves and a boss at 1 s, next level 4: boss level, ends when its boss dies).
    /// </summary>
    public class BattleJobTests
    {
        private static void NoErrors(List<string> errors)
        {
            Assert.True(errors.Count == 0, string.Join("\n", errors.Take(3)));
        }

        /// <summary>A new run made on the difficulty screen (right presses away from the first), stepped until the battle runs.</summary>
        private static Player StartRun(int right = 0)
        {
            MenuRun.Boot();
            MenuRun.Enter(right);
            Assert.True(GameBoot.RunUntil(() => MenuRun.InBattle && OrganJobTests.ObjOf(Player.GetPlayer()) != null, 300), "the battle did not start");
            return Player.GetPlayer();
        }

        private static List<Actor> Enemies()
        {
            return MapSceneManager.CurMapScene.ActorDic.Keys.Where(a => a.Csv.team == 2).ToList();
        }

        /// <summary>The first actor of the table row tid on the map, once there.</summary>
        private static Actor WaitFor(int tid)
        {
            Actor found = null;
            Assert.True(GameBoot.RunUntil(() => (found = MapSceneManager.CurMapScene.ActorDic.Keys.FirstOrDefault(a => a.TID == tid)) != null, 120), "no actor " + tid);
            return found;
        }

        // Job 8: Enter on the difficulty screen -> EnterMapScene -> map built from MapData bytes -> level picked ->
        // transition -> battle start.
        [Fact]
        public void EnteringAMapBuildsTheSceneAndStartsTheLevelAfterTheTransition()
        {
            MenuRun.Boot();
            var steps = new List<string>();
            EventHub.I.OnCreateLevelByMapRoomData += room => steps.Add("level " + Player.GetPlayer().CurLevelID);
            EventHub.I.OnBattleStart += room => steps.Add("start");
            MenuRun.Enter();

            MapScene scene = MapSceneManager.CurMapScene;
            Assert.Equal("map1", scene.ID);
            Assert.Equal(60, scene.MapData.Width);
            Assert.NotNull(scene.BattleActorTrans);
            // The battle starts after the level transition.
            Assert.Equal(new[] { "level 1", "start" }, steps);
            Assert.Same(scene.MapRoomData, LevelManager.I.MapRoomData);
            Assert.True(GameBoot.RunUntil(() => OrganJobTests.ObjOf(Player.GetPlayer()) != null, 60), "the player was not born on the map");
            Assert.Equal(new Vector2(30, 18), Player.GetPlayer().Pos.ToV2()); // map centre
            NoErrors(GameBoot.Errors);
        }

        // Job 9: the level's timeline spawns its formation every interval, and the level ends won
        // when its duration has passed.
        [Fact]
        public void TimedLevelSpawnsItsWavesAndEndsWonAtItsDuration()
        {
            Player p = StartRun();
            var ended = new List<bool>();
            EventHub.I.OnBattleEndWithLevel += ended.Add;
            Assert.Equal(1, p.CurLevelID);

            // Level 1: wave1 (one actor 2) every 2000 ms from 0, duration 10000 ms. The first wave
            // came with the battle start.
            var spawned = new List<int>();
            EventHub.I.OnAddActor += a => spawned.Add(a.TID);
            Assert.True(GameBoot.RunUntil(() => LevelManager.I.Elapsed >= 2.05f, 180));
            Assert.Equal(new[] { 2 }, spawned);
            Assert.True(GameBoot.RunUntil(() => Enemies().Count(a => a.TID == 2) == 2, 60), "the waves' actors are not on the map");
            Assert.Empty(ended);

            Assert.True(GameBoot.RunUntil(() => ended.Count > 0, 600), "the level did not end");
            Assert.Equal(new[] { true }, ended);
            Assert.InRange(LevelManager.I.Elapsed, 10f, 10.05f);
            Assert.True(LevelManager.I.CurrentLevelFinished);
            Assert.Equal(new[] { 2, 2, 2, 2 }, spawned); // waves at 2, 4, 6 and 8 s
            NoErrors(GameBoot.Errors);
        }

        // Job 10: the HUD is shown on battle start; the first battle's tutorial sits on top and
        // freezes time until it is closed.
        [Fact]
        public void CombatHudShowsOnBattleStartAndCountsDownOnceTheTutorialCloses()
        {
            MenuRun.Boot();
            PlayerPrefs.SetInt("tutorial1", 0);
            MenuRun.Enter();
            Assert.NotNull(GameBoot.Active<UITutorial>());
            Assert.True(GameDriver.I.TimeFreeze);

            InputDriver.Press("<Keyboard>/escape");
            Engine.Step();
            InputDriver.Release("<Keyboard>/escape");
            Assert.Null(GameBoot.Active<UITutorial>());
            GameBoot.RunUntil(() => false, 60);
            Assert.False(GameDriver.I.TimeFreeze);
            Assert.InRange(LevelManager.I.Elapsed, 0.9f, 1.1f);
            var timeText = GameBoot.Field<UnityEngine.UI.Text>(GameBoot.Active<UICombatStage>(), "TimeText");
            Assert.Equal("00:09", timeText.text);
            NoErrors(GameBoot.Errors);
        }

        // Job 11: keyboard movement reaches the player actor through OpManager and PlayerController.
        [Fact]
        public void HoldingAMoveKeyMovesThePlayerAndReleasingItStops()
        {
            Player p = StartRun();
            float x0 = p.Pos.x;
            float y0 = p.Pos.y;

            InputDriver.Press("<Keyboard>/d");
            GameBoot.RunUntil(() => false, 30);
            float moved = p.Pos.x - x0;
            Assert.True(moved > 0.5f, $"moved {moved}");
            Assert.Equal(y0, p.Pos.y, 2);

            InputDriver.Release("<Keyboard>/d");
            GameBoot.RunUntil(() => false, 5);
            float stoppedAt = p.Pos.x;
            GameBoot.RunUntil(() => false, 20);
            Assert.Equal(stoppedAt, p.Pos.x, 2);
            NoErrors(GameBoot.Errors);
        }

        // Jobs 12 to 16 from the menu: difficulty 2's first level brings waves and a boss whose organ is left
        // on the floor; after the won level the loot review, the organ pick and the lobby; Next level goes
        // on to the boss level, whose boss's death ends the run won; a key after the hint opens the summary.
        [Fact]
        public void ARunFromTheMenuGoesThroughTheLevelsAndEndsOnABoss()
        {
            Player p = StartRun(right: 1);
            Assert.Equal(Difficulty.Two, p.PlayerGameData.Difficulty);
            Assert.Equal(3, p.CurLevelID);
            DamageCalc.Excute(p, WaitFor(3), 100000);
            Assert.Single(p.LevelRemained);
            p.HP = 1;

            // Won at its duration: HP refilled, a pass-level pick granted, the map cleared, the loot review shown.
            MenuRun.UntilWaitingForNextLevel();
            Assert.Equal(p.MaxHP, p.HP);
            Assert.Equal(1, p.PassLevelSkillNodeSelectChance);
            Assert.Equal(1, p.CurFinishedLevelCount);
            Assert.Null(MapSceneManager.CurMapScene);
            Assert.False(p.Cleared);
            Assert.NotNull(GameBoot.Active<UILevelReward>());

            GameBoot.Click(MenuRun.BottomBtn(GameBoot.Active<UILevelReward>(), "ContinueBtn"));
            Assert.True(GameBoot.Field<GameObject>(GameBoot.Active<UISelectSkillNodeReward>(), "PassLevelRewardTitleObj").activeSelf);
            GameBoot.Click(MenuRun.BottomBtn(GameBoot.Active<UISelectSkillNodeReward>(), "ConfirmBtn"));
            Assert.NotNull(GameBoot.Active<UILobby>());
            MenuRun.NextLevel();

            Assert.Equal(4, p.CurLevelID);
            Assert.Equal(2, p.CurLevelCount);
            // The combat HUD's enemy bars give the boss its HP bar.
            Actor boss = WaitFor(3);
            var bars = GameBoot.Field<List<EnemyHPBar>>(GameBoot.Active<UICombatStage>().GetComponentInChildren<EnemyActorBars>(), "HPS");
            Assert.Contains(bars, b => !b.Hide && GameBoot.Field<Actor>(b, "Actor") == boss);
            DamageCalc.Excute(p, boss, 100000);
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UIGameResult>() != null, 300), "no result screen");
            UIGameResult result = GameBoot.Active<UIGameResult>();
            Assert.True(p.Cleared);
            Assert.True(GameBoot.Field<GameObject>(result, "WinObj").activeSelf);
            Assert.False(GameBoot.Field<GameObject>(result, "LoseObj").activeSelf);

            Assert.True(GameBoot.RunUntil(() => GameBoot.Field<GameObject>(result, "HintObj").activeSelf, 240), "no hint");
            InputDriver.Press("<Keyboard>/enter");
            Engine.Step();
            InputDriver.Release("<Keyboard>/enter");
            Assert.NotNull(GameBoot.Active<UISummary>());
            NoErrors(GameBoot.Errors);
        }

        // The loss screen is raised by the player's death clip, whose animation event calls
        // EvokeFailUI on the actor's broadcaster (the stand-in animator plays no clip events, so the
        // test calls it as Unity would); the hint follows once the map is cleared.
        [Fact]
        public void ThePlayersDeathLosesTheBattleAndShowsTheLoseResult()
        {
            Player p = StartRun();
            var clip = OrganJobTests.ObjOf(p).GetComponentInChildren<AnimationDradavio.ActorAnimationStateEventBroadcast>();
            var ended = new List<bool>();
            EventHub.I.OnBattleEndWithLevel += ended.Add;

            DamageCalc.Excute(null, p, p.HP + p.Shell + p.TempShell + 1000);
            Assert.Equal(ActorState.Dead, p.State);
            Assert.Equal(new[] { false }, ended);
            clip.EvokeFailUI();
            UIGameResult result = GameBoot.Active<UIGameResult>();
            Assert.True(GameBoot.Field<GameObject>(result, "LoseObj").activeSelf);
            Assert.False(GameBoot.Field<GameObject>(result, "WinObj").activeSelf);
            Assert.False(GameBoot.Field<GameObject>(result, "HintObj").activeSelf);

            Assert.True(GameBoot.RunUntil(() => GameBoot.Field<GameObject>(result, "HintObj").activeSelf, 300), "no hint");
            Assert.Null(MapSceneManager.CurMapScene);
            Assert.False(p.Cleared);
            NoErrors(GameBoot.Errors);
        }

        // Job 28: an actor made by ActorFactory joins the map; damage lowers its HP; its death raises
        // the death events and gives the player its experience.
        [Fact]
        public void DamageLowersAnEnemysHpAndItsDeathIsAnnounced()
        {
            Player p = StartRun();
            Actor enemy = ActorFactory.I.CreateActorAndAdd(2, p.Pos.x + 5, p.Pos.y);
            Assert.True(GameBoot.RunUntil(() => OrganJobTests.ObjOf(enemy) != null, 60), "the enemy was not born");
            Assert.Equal(20, enemy.HP);

            DamageCalc.Excute(p, enemy, 5);
            Assert.InRange(enemy.HP, 1, 19);

            var died = new List<(Actor, Actor)>();
            EventHub.I.OnActorDied += (a, by, node) => died.Add((a, by));
            int exp = p.Exp;
            DamageCalc.Excute(p, enemy, 1000);
            Assert.Equal(0, enemy.HP);
            Assert.Equal(ActorState.Dead, enemy.State);
            Assert.Equal(new[] { (enemy, (Actor)p) }, died);
            Assert.Equal(exp + 10, p.Exp);
            NoErrors(GameBoot.Errors);
        }

        // Job 36: a killed enemy drops a cell chest that the player picks up for cells.
        [Fact]
        public void AKilledEnemyDropsACellChestThePlayerPicksUp()
        {
            Player p = StartRun();
            Actor enemy = ActorFactory.I.CreateActorAndAdd(2, p.Pos.x + 1, p.Pos.y);
            Assert.True(GameBoot.RunUntil(() => OrganJobTests.ObjOf(enemy) != null, 60));
            var created = new List<Actor>();
            EventHub.I.OnAddActor += created.Add;
            int cells = p.Cell;

            DamageCalc.Excute(p, enemy, 1000);
            Actor chest = created.Single(a => a.TID == 1040);
            Assert.Contains(chest.MapFuncs, f => f is CellRewward);
            Assert.Equal(1, p.RemainedCell);

            // The chest is pulled to the player; then the physics contact does the pickup (the
            // stand-in has no physics world, so the test delivers the contact as Unity would).
            Assert.True(GameBoot.RunUntil(() => OrganJobTests.ObjOf(chest) != null && Vector2.Distance(OrganJobTests.ObjOf(chest).transform.position, OrganJobTests.ObjOf(p).transform.position) <= 0.5f, 120), "the chest was not pulled to the player");
            OrganJobTests.ObjOf(chest).OnTriggerEnter2D(OrganJobTests.ObjOf(p).GetActorCollider);
            Engine.Step();
            Assert.Equal(cells + 1, p.Cell);
            Assert.Equal(0, p.RemainedCell);
            NoErrors(GameBoot.Errors);
        }

        // BattleManager.OnExcuteDamageResult: the player's shell takes damage before HP; a hit the
        // shell covers leaves HP alone.
        [Fact]
        public void ThePlayersShellAbsorbsDamageBeforeHp()
        {
            Player p = StartRun();
            Actor enemy = ActorFactory.I.CreateActorAndAdd(2, p.Pos.x + 5, p.Pos.y);
            var dealt = new List<int>();
            EventHub.I.OnBeforeExecuteDamageResult += r => dealt.Add(r.Damage);
            int hp = p.HP;

            p.Shell = 1000;
            DamageCalc.Excute(enemy, p, 10);
            Assert.True(dealt[0] > 0);
            Assert.Equal(hp, p.HP);
            Assert.Equal(1000 - dealt[0], p.Shell);

            p.Shell = 2;
            DamageCalc.Excute(enemy, p, 3);
            Assert.Equal(0, p.Shell);
            Assert.Equal(hp - (dealt[1] - 2), p.HP);
            NoErrors(GameBoot.Errors);
        }

        // BattleManager.RemoveEnemiesFarAway: normal enemies beyond GameConfig.RemoveDistance (40)
        // are removed; bosses and near ones stay.
        [Fact]
        public void OnlyNormalEnemiesFarFromThePlayerAreCulled()
        {
            Player p = StartRun();
            Actor far = ActorFactory.I.CreateActorAndAdd(2, p.Pos.x + 45, p.Pos.y);
            Actor near = ActorFactory.I.CreateActorAndAdd(2, p.Pos.x + 10, p.Pos.y);
            Actor farBoss = ActorFactory.I.CreateActorAndAdd(3, p.Pos.x - 45, p.Pos.y);
            var removed = new List<Actor>();
            EventHub.I.OnRemoveActor += (a, reason) => removed.Add(a);

            GameBoot.RunUntil(() => false, 10);
            Assert.Equal(new[] { far }, removed);
            Assert.NotNull(OrganJobTests.ObjOf(near));
            Assert.NotNull(OrganJobTests.ObjOf(farBoss));
            NoErrors(GameBoot.Errors);
        }
    }
}
