using System;
using System.Collections.Generic;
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
    /// Organs in battle: the brain starts, its triggers fire their effectors, bullets, melee hits and
    /// areas hit enemies by the tables' values.
    /// </summary>
    public class OrganJobTests
    {
        /// <summary>A new run from the start menu on difficulty 1, stepped until its first battle runs.</summary>
        internal static Player StartBattle()
        {
            MenuRun.Boot();
            Player p = MenuRun.Enter();
            Assert.True(GameBoot.RunUntil(() => MenuRun.InBattle && ObjOf(p) != null, 300), "the battle did not start");
            return p;
        }

        internal static ActorObj ObjOf(Actor actor)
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
        // the 0.3% horn decay one level below the brain, plus character 1's talent Damage +10%: 16 a hit, so actor
        // 2's 20 HP take two), the last hit kills
        // it and it drops its cell chest; the damage numbers show without error.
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
            Assert.Equal(enemy.MaxHP - 16, enemy.HP);
            int hits = 1;
            while (enemy.State != ActorState.Dead)
            {
                Assert.True(GameBoot.RunUntil(() => bullets.Count > hits, 90), "no next bullet");
                Contact(bullets[hits++], enemy);
            }

            Assert.Equal((enemy.MaxHP + 15) / 16, hits);
            Assert.Contains(drops, a => a.TID == 1040);
            GameBoot.RunUntil(() => false, 30); // the damage numbers show 0.1 s after the hits
            NoErrors();
        }

        // A bullet's hit (the organ's own pooled damage inputs) counts the target's flat taken-damage bonus
        // (SufferDamageAdd, which BloodRage raises by 1 a stack) once: 15 + 2 less the horn decay, plus the talent's
        // 10%, is 18. The inputs of each hit, an organ's or a plain one, go back to their pool once, so the next two
        // hits get two of them.
        [Fact]
        public void AHitCountsTheTargetsFlatBonusOnceAndReturnsItsInputsToThePoolOnce()
        {
            Player p = StartBattle();
            Actor enemy = ActorFactory.I.CreateActorAndAdd(2, p.Pos.x + 3, p.Pos.y);
            var bullets = new List<BulletObj>();
            EventHub.I.OnBulletAdd += bullets.Add;
            var wraps = ObjectPool<DamageCalcInputDataWrap>.I;
            Assert.True(GameBoot.RunUntil(() => bullets.Count > 0 && ObjOf(enemy) != null, 90), "no bullet");
            enemy.SufferDamageAdd = 2;

            Contact(bullets[0], enemy);
            Assert.Equal(enemy.MaxHP - 18, enemy.HP);
            Assert.NotSame(wraps.Get(), wraps.Get());

            DamageCalc.Excute(p, enemy, 1);
            Assert.NotSame(wraps.Get(), wraps.Get());
        }

        // A hit box as melee swings, bullets and beams search with it, facing straight right, reaches an enemy
        // ahead of it though neither box holds a corner of the other.
        [Fact]
        public void AHitBoxFacingRightReachesTheEnemyAheadOfIt()
        {
            Player p = StartBattle();
            Actor enemy = ActorFactory.I.CreateActorAndAdd(2, p.Pos.x + 4.5f, p.Pos.y);
            Assert.True(GameBoot.RunUntil(() => ObjOf(enemy) != null, 60));

            var hit = MapSceneManager.CurMapScene.MapRoomData.GetActorsInRectangle(p.Pos.ToV2(), Vector2.right, 1, 6, a => a == enemy);
            Assert.Equal(new[] { enemy }, hit);
        }

        // The circle of radius 1 that aims at the most enemies (GetEnemysCenterPosInPlayerSight): two enemies one
        // above the other share one; enemies too far apart for any circle count one each, the first kept; and the
        // line geometry beside it finds no crossing of two parallel lines.
        [Fact]
        public void TheAimCircleJoinsPointsOneAboveTheOtherAndCountsALonePointOnce()
        {
            var (center, count) = MapEx.GetCircleMaxNum(new List<Vector2> { new Vector2(0, 0), new Vector2(0, 1) }, 1f);
            Assert.Equal(2, count);
            Assert.InRange(Vector2.Distance(center, new Vector2(0, 0)), 0f, 1.0001f);
            Assert.InRange(Vector2.Distance(center, new Vector2(0, 1)), 0f, 1.0001f);

            Assert.Equal((new Vector2(0, 0), 1), MapEx.GetCircleMaxNum(new List<Vector2> { new Vector2(0, 0), new Vector2(5, 0) }, 1f));
            Assert.False(MapEx.GetIntersection(new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 2), new Vector2(1, 3)).Item1);
        }

        // The brain effects at battle start and its timer fires an INoActorTrigger child once per interval
        // (atk_speed 1000: 1 s); the battle's end ends it.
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

            // The battle's end (here the player's death) ends the brain's effect with its tree's.
            DamageCalc.Excute(null, p, p.HP + p.Shell + p.TempShell + 1000);
            Assert.False(brain.Effecting);
            Assert.False(trigger.Effecting);
            NoErrors();
        }

        /// <summary>
        /// Organs attached in the workshop for the second battle, the player's way: level 1 played to its end, the loot
        /// review and organ picks confirmed, the lobby's Workshop button. Each organ goes into the inventory as a pick's
        /// Confirm puts it there (the picks offer random kinds) and is dropped on its slot (parent, child index); the
        /// workshop's Close button, then the lobby's Next level starts the level-2 battle and the brain.
        /// </summary>
        internal static Player BattleWith(params (Func<Player, SkillNode> parent, int index, int row)[] organs)
        {
            Player p = StartBattle();
            MenuRun.UntilWaitingForNextLevel();
            var nodes = organs.Select(o => SkillNodeFactory.I.CreateNode(o.row, p.SRandom, 1)).ToList();
            MenuRun.NextLevel(lobby =>
            {
                nodes.ForEach(n => SkillNodeManager.I.GetNewSkillNode(p, n));
                MenuRun.ClickLobbyBtn(lobby, "WorkshopBtn");
                var workshop = GameBoot.Active<UISkillWorkshop>();
                foreach (var ((parent, index, row), node) in organs.Zip(nodes))
                {
                    var icon = workshop.GetComponentsInChildren<SkillNodeIcon>(true).First(u => u.SkillNode == node && u.gameObject.activeInHierarchy);
                    var slot = workshop.SkillNodeSlotUnits.First(u => u.EmptyNode.ParentNode == parent(p) && u.EmptyNode.ChildIndex == index);
                    Assert.True(workshop.ConnectFromInventory(icon, slot), $"row {row} not attached");
                }
                GameBoot.Click(GameBoot.Field<Button>(workshop, "CloseBtn"));
                Assert.Null(GameBoot.Active<UISkillWorkshop>());
            });
            Assert.True(GameBoot.RunUntil(() => ObjOf(p) != null, 300), "the player is not in the battle");
            return p;
        }

        private static SkillNode Brain(Player p) => p.Brains[0];
        internal static SkillNode StartTrigger(Player p) => p.Brains[0].GetChildNode[0];
        internal static SkillNode StartProjectile(Player p) => StartTrigger(p).GetChildNode[0];

        /// <summary>
        /// Steps the battle with an enemy near until done: each bullet that comes reaches the enemy (the contact
        /// delivered by hand), and the enemy strikes the player once.
        /// </summary>
        internal static bool FightUntil(Player p, Func<bool> done, bool hit = true)
        {
            Actor enemy = ActorFactory.I.CreateActorAndAdd(2, p.Pos.x + 3, p.Pos.y);
            var bullets = new List<BulletObj>();
            EventHub.I.OnBulletAdd += bullets.Add;
            Assert.True(GameBoot.RunUntil(() => ObjOf(enemy) != null, 60));
            DamageCalc.Excute(enemy, p, 1);
            var played = new HashSet<object>();
            return GameBoot.RunUntil(() =>
            {
                foreach (BulletObj b in bullets.Where(b => hit && b.actived && ObjOf(enemy) != null).ToList())
                {
                    Contact(b, enemy);
                }
                bullets.Clear();
                // The clip events of melee swings and rays (the stand-in animators play none).
                MapScene scene = MapSceneManager.CurMapScene;
                foreach (var swing in GameBoot.Field<Dictionary<MeleeEffectNode, List<MeleeSkillEffectCtrlBase>>>(scene, "MeleeNodeEffectDic").Values.SelectMany(l => l).OfType<MeleeHitAnimationCtrl>().ToList())
                {
                    if (played.Add(swing))
                    {
                        swing.NotifyCalMeleeSkillDamage();
                    }
                }
                foreach (var ray in GameBoot.Field<Dictionary<RayEffectNode, List<ActorRayEffect>>>(scene, "RayEffectsDic").Values.SelectMany(l => l).ToList())
                {
                    if (played.Add(ray))
                    {
                        ray.GetComponentInChildren<AnimationDradavio.ActorAnimationStateEventBroadcast>().NotifySkillCal();
                    }
                }
                return done();
            }, 300);
        }

        // Picks: the organ offer draws every trigger and effector kind with a row, in a standard run and in fun
        // mode (WeightOrgan ids are the organ types their WeightSkillNode and SkillNode rows carry).
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheOrganPickOffersEveryTriggerAndEffectorKind(bool fun)
        {
            if (fun)
            {
                AchievementJobTests.PlayClearedRun(); // fun mode is a reward of the first clear
            }
            MenuRun.Boot();
            Player p = MenuRun.Enter(fun: fun);
            Assert.Equal(fun, p.FunMode);
            var offered = new Dictionary<Type, SkillNode>();
            for (int i = 0; i < 60; i++)
            {
                foreach (SkillNode n in RandomManager.Instance.GetRandomSkillNode(p, 3))
                {
                    offered[n.GetType()] = n;
                }
            }

            var weights = CsvManager.Instance.GetCsvWeightSkillNodes().Values;
            Assert.Equal(15, weights.SelectMany(w => w.QualityDic.Values).Select(id => CsvManager.Instance.GetCsvSkillNode(id).script_name).Distinct().Count());
            // Organs still locked (WeightOrgan need_unlock, unlocked by achievement rewards) are not offered.
            var kinds = weights.Where(w => GameData.GetData().IsOrganUnlocked(w.node_type)).SelectMany(w => w.QualityDic.Values)
                .Select(id => CsvManager.Instance.GetCsvSkillNode(id).script_name).Distinct().OrderBy(n => n);
            Assert.Equal(kinds, offered.Keys.Select(t => t.Name).OrderBy(n => n));

            // The pick screen (as the shop's organ purchase opens it) shows each kind with its name and stats.
            foreach (var three in offered.Values.Select((n, i) => (n, i)).GroupBy(x => x.i / 3, x => x.n))
            {
                EventHub.I.NotifyPurchaseSkillNodeSelection(three.ToArray());
                var units = GameBoot.Field<SkillNodeInfoUnit[]>(GameBoot.Active<UISelectSkillNodeReward>(), "SkillNodeInfoUnits");
                foreach (var (node, unit) in three.Zip(units))
                {
                    Assert.Equal(CsvManager.Instance.GetCsvSkillNodeInfo(node.CsvSkillNode.basic_id).GetContent("name"), GameBoot.Field<Text[]>(unit, "TextNames")[0].text);
                }
            }
            NoErrors();
        }

        // Triggers: each kind, attached with a projectile under it, fires it in battle: on the brain the direct
        // trigger (player hurt), attack and adjuster (interval), charge (player idle); under the starting
        // projectile the indirect (its bullet hits), mark (its bullet kills), diffuse (its bullet's flight) and
        // monitor (its bullet ends) triggers.
        [Theory]
        [InlineData(2, true)]
        [InlineData(41, true)]
        [InlineData(51, true)]
        [InlineData(81, true)]
        [InlineData(31, false)]
        [InlineData(61, false)]
        [InlineData(91, false)]
        [InlineData(101, false)]
        public void EachTriggerKindFiresItsEffectorInBattle(int row, bool onBrain)
        {
            Func<Player, SkillNode> parent = onBrain ? Brain : StartProjectile;
            int slot = onBrain ? 1 : 0;
            Player p = BattleWith((parent, slot, row), (pl => parent(pl).GetChildNode[slot], 0, 161));
            SkillNode trigger = parent(p).GetChildNode[slot];
            var bullets = new List<BulletObj>();
            EventHub.I.OnBulletAdd += b => { if (b.SkillNode == trigger.GetChildNode[0]) bullets.Add(b); };

            Assert.True(FightUntil(p, () => bullets.Count > 0), $"{trigger.GetType().Name} did not fire");
            NoErrors();
        }

        // The areas an area organ lays are tracked like bullets: a diffuse trigger under the area organ (laid along
        // the starting projectile's flight by a diffuse trigger) fires from an area on its timer.
        [Fact]
        public void ADiffuseTriggerUnderAnAreaOrganFiresFromItsAreas()
        {
            Func<Player, SkillNode> flight = pl => StartProjectile(pl).GetChildNode[0];
            Func<Player, SkillNode> area = pl => flight(pl).GetChildNode[0];
            Player p = BattleWith((StartProjectile, 0, 91), (flight, 0, 191), (area, 0, 91));
            SkillNode fromArea = area(p).GetChildNode[0];
            int fired = 0;
            EventHub.I.OnSkillNodeActivate += n => { if (n == fromArea) fired++; };

            Assert.True(FightUntil(p, () => fired > 0, hit: false), "the trigger under the area organ did not fire");
            NoErrors();
        }

        // Effectors: each kind, attached to the starting attack trigger (the buff on a diffuse trigger under the
        // starting projectile, where it lays poison areas along the bullets' flight), fires in battle: bullets, melee
        // swings, beams, areas and rays damage the enemy by the row's 15 less the horn decay by depth (rays: their
        // decay_rate -100 cancels the horn's 100% enhance-decay), plus the talent's 10%; summons and supplies come out.
        [Theory]
        [InlineData(161, 16)]
        [InlineData(171, 16)]
        [InlineData(181, 16)]
        [InlineData(191, 16)]
        [InlineData(231, 16)]
        [InlineData(241, 0)]
        [InlineData(251, 0)]
        public void EachEffectorKindFiresInBattle(int row, int damage)
        {
            Player p = row == 191 ? BattleWith((StartProjectile, 0, 91), (pl => StartProjectile(pl).GetChildNode[0], 0, row)) : BattleWith((StartTrigger, 1, row));
            var fired = new List<SkillNode>();
            EventHub.I.OnActorFireSkill += (a, n) => { if (n.ID == row) fired.Add(n); };
            var dealt = new List<int>();
            EventHub.I.OnAfterExcuteDamageResult += r => { if (r.Damaged.TID == 2) dealt.Add(r.Damage); };
            var supplies = new List<Actor>();
            EventHub.I.OnAddActor += a => { if (a.SuppliesEffectNode?.ID == row) supplies.Add(a); };
            Func<bool> made = () => supplies.Count > 0 || fired.OfType<SummonEffectNode>().Any(n => n.summonedLst.Count > 0);

            // Only the effector under test reaches the enemy: the starting projectile's bullets land only in its own row.
            Assert.True(FightUntil(p, () => fired.Count > 0 && (damage == 0 ? made() : dealt.Count > 0), hit: row == 161), "fired " + fired.Count);
            if (damage > 0)
            {
                Assert.Equal(damage, dealt[0]);
            }
            GameBoot.RunUntil(() => false, 120);
            NoErrors();
        }
    }
}
