using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dradavio;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Organs in battle (issue 14): the brain starts, its triggers fire their effectors, bullets, melee hits and
    /// areas hit enemies by the tables' values.
    /// </summary>
    public class OrganJobTests
    {
        /// <summary>Start menu -> character select -> difficulty select (One) -> start, until the battle runs.</summary>
        private static Player StartBattle()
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
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            ClickBottom(GameBoot.Active<UISelectCharacter>(), "ConfirmBtn");
            GameBoot.Click(GameBoot.Field<Button>(GameBoot.Active<UISelectDifficulty>(), "EnterGameBtn"));
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UICombatStage>() != null && !GameDriver.I.TimeFreeze && ObjOf(Player.GetPlayer()) != null, 300), "the battle did not start");
            return Player.GetPlayer();
        }

        private static void ClickBottom(UIMain screen, string button)
        {
            GameBoot.Click(GameBoot.Field<Button>(GameBoot.Field<GeneralBottomBtns>(screen, "GeneralBottomBtns"), button));
        }

        private static ActorObj ObjOf(Actor actor)
        {
            MapScene scene = MapSceneManager.CurMapScene;
            return scene != null && scene.ActorDic.TryGetValue(actor, out ActorObj ao) ? ao : null;
        }

        /// <summary>What the physics contact would do: the game's own trigger handler of the bullet, with the actor's collider.</summary>
        private static void Contact(BulletObj bullet, Actor target)
        {
            typeof(BulletObj).GetMethod("OnTriggerEnter2D", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bullet, new object[] { ObjOf(target).GetActorCollider });
        }

        private static void NoErrors()
        {
            Assert.True(GameBoot.Errors.Count == 0, string.Join("\n", GameBoot.Errors.Take(3)));
        }

        // The starting plan (brain -> attack trigger 41 -> projectile 161): with an enemy near, the brain's timer
        // fires the trigger, the projectile shoots bullets at the enemy, each hit takes the row's damage (15, less
        // the 0.3% horn decay one level below the brain: 14 of actor 2's 20 HP), the second kills it and it drops its cell chest; damage numbers show.
        [Fact]
        public void StartingOrgansShootTheNearEnemyAndKillItForLoot()
        {
            Player p = StartBattle();
            Actor enemy = ActorFactory.I.CreateActorAndAdd(2, p.Pos.x + 3, p.Pos.y);
            var bullets = new List<BulletObj>();
            EventHub.I.OnBulletAdd += bullets.Add;
            var drops = new List<Actor>();
            EventHub.I.OnAddActor += a => drops.Add(a);
            var projectile = p.Brains[0].GetChildNode[0].GetChildNode[0];
            Assert.IsType<ProjectileNode>(projectile);

            Assert.True(GameBoot.RunUntil(() => bullets.Count > 0, 90), "no bullet");
            BulletObj first = bullets[0];
            Assert.Same(projectile, first.SkillNode);
            Assert.True(GameBoot.RunUntil(() => Vector2.Distance(first.transform.position, ObjOf(enemy).transform.position) < 1.5f, 30), "the bullet did not fly at the enemy");
            Contact(first, enemy);
            Assert.Equal(enemy.MaxHP - 14, enemy.HP);
            Assert.True(GameBoot.RunUntil(() => bullets.Count > 1, 90), "no second bullet");
            Contact(bullets[1], enemy);

            Assert.Equal(ActorState.Dead, enemy.State);
            Assert.Contains(drops, a => a.TID == 1040);
            GameBoot.RunUntil(() => false, 30); // the damage numbers show 0.1 s after the hits
            NoErrors();
        }

        // The brain effects at battle start and its timer fires an INoActorTrigger child once per interval
        // (atk_speed 1000: 1 s).
        [Fact]
        public void TheBrainEffectsAndFiresItsIntervalTriggerEachSecond()
        {
            Player p = StartBattle();
            BrainNode brain = p.Brains[0];
            var trigger = brain.GetChildNode[0];
            Assert.IsAssignableFrom<INoActorTrigger>(trigger);
            var fired = new List<float>();
            EventHub.I.OnSkillNodeActivate += n => { if (n == trigger) fired.Add(LevelManager.I.Elapsed); };

            Assert.True(brain.Effecting);
            GameBoot.RunUntil(() => false, 150);

            Assert.Equal(2, fired.Count);
            Assert.InRange(fired[1] - fired[0], 0.95f, 1.05f);
            NoErrors();
        }
    }
}
