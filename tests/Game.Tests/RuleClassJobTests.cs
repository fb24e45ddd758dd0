using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dradavio;
using Dradavio.AI;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rule classes the tables name, reached from the start menu: character talents (Character.csv
    /// talent_skills), the daily challenge's buff and debuff (CharacterSkill.csv is_daily) and the enemies of each
    /// AI type (level 1's ai_* formations), the buffs of the buff organs (ActorBuff.csv base_id).
    /// </summary>
    public class RuleClassJobTests : IDisposable
    {
        public RuleClassJobTests()
        {
            GameBoot.DeleteSaves();
        }

        private readonly string ntpPort = Environment.GetEnvironmentVariable("DRADAVIO_NTP_PORT");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DRADAVIO_NTP_PORT", ntpPort);
            NtpServer.Stop();
            if (File.Exists(GameSaveManager.SavePath))
            {
                File.Delete(GameSaveManager.SavePath);
            }
            GameSaveData.SetData(null);
        }

        private static Actor EnemyOf(AIType type)
        {
            return MapSceneManager.CurMapScene.ActorDic.Keys.FirstOrDefault(a => a.Csv.team == 2 && a.Csv.ai_type == type);
        }

        /// <summary>Start, character select (Confirm), difficulty select (Enter): Difficulty One, level 1.</summary>
        private static UISelectCharacter OpenCharacterSelect(UIStartGame menu)
        {
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "StartOrContinueBtn"));
            return GameBoot.Active<UISelectCharacter>();
        }

        private static void EnterFromCharacterSelect(UISelectCharacter select)
        {
            GameBoot.Click(GameBoot.Field<Button>(GameBoot.Field<GeneralBottomBtns>(select, "GeneralBottomBtns"), "ConfirmBtn"));
            GameBoot.Click(GameBoot.Field<Button>(GameBoot.Active<UISelectDifficulty>(), "EnterGameBtn"));
        }

        // ---- talents ----

        [Fact]
        public void CharacterSelectListsTheTalentWithItsNumber_AndTheRunCarriesIt()
        {
            UIStartGame menu = MenuRun.Boot();
            UISelectCharacter select = OpenCharacterSelect(menu);
            CsvCharacterSkill talent = CsvManager.Instance.GetCsvCharacterSkill(CsvManager.Instance.GetCsvCharacter(1).TalentSkills.Single());
            Assert.Equal("DamageScaleChange", talent.func_name);
            Assert.Equal("Damage +10%", talent.desc);
            Assert.Contains(talent.desc, GameBoot.Field<Text>(select, "CharacterFeatureText").text);

            EnterFromCharacterSelect(select);

            Player p = Player.GetPlayer();
            CharacterSkill skill = Assert.IsType<DamageScaleChange>(p.CharacterTalentSkills[0]);
            Assert.Same(talent, skill.CsvCharacterTalent);
            Assert.True(skill.Attach);
            Assert.Equal(0.1f, p.DamageAddScale, 3);
            // The capacity limit comes once, from SetTalent itself.
            Assert.Single(p.CharacterTalentSkills.OfType<NodeCapacityLimit>());
            Assert.Empty(GameBoot.Errors);
        }

        // ---- daily buff and debuff ----

        [Fact]
        public void DailyChallengeShowsTodaysBuffAndDebuff_AndItsRunCarriesBoth()
        {
            int port = NtpServer.Start(0);
            Environment.SetEnvironmentVariable("DRADAVIO_NTP_PORT", port.ToString());
            SteamTestHooks.Reset();
            AchievementJobTests.PlayClearedRun(); // Rookie's reward
            UIStartGame menu = MenuRun.Boot();
            GameBoot.Click(GameBoot.Field<DradavioButton>(menu, "DailyChallengeBtn"));
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UIDailyChallenge>() != null, 600), "the daily challenge did not show");
            UIDailyChallenge daily = GameBoot.Active<UIDailyChallenge>();
            var content = GameBoot.Field<DailyChallengeContent>(daily, "m_Content");
            CsvCharacterSkill buff = CsvManager.Instance.GetCsvCharacterSkill(content.Buff);
            CsvCharacterSkill debuff = CsvManager.Instance.GetCsvCharacterSkill(content.Debuff);
            Assert.Equal(buff.desc, GameBoot.Field<Text>(daily, "ChallengeBuffText").text);
            Assert.Equal(debuff.desc, GameBoot.Field<Text>(daily, "ChallengeDebuffText").text);
            Assert.DoesNotContain("value", buff.desc + debuff.desc);

            GameBoot.Click(GameBoot.Field<Button>(daily, "StartGameBtn"));
            Assert.True(GameBoot.RunUntil(() => MenuRun.InBattle, 600), "the daily run's battle did not start");

            Player p = Player.GetPlayer();
            Assert.True(p.DailyChallenge);
            Assert.Equal(new[] { buff, debuff }, p.DailySkills.Select(s => s.CsvCharacterTalent).ToArray());
            Assert.Equal(new[] { buff.func_name, debuff.func_name }, p.DailySkills.Select(s => s.GetType().Name).ToArray());
            Assert.All(p.DailySkills, s => Assert.True(s.Attach));
            Assert.Empty(GameBoot.Errors);
        }

        [Fact]
        public void DailyChallengesOverAYearDrawEveryDailyBuffAndDebuff()
        {
            GameBoot.Start();
            var dm = GameCore.I.Get<DailyChallengeManager>();
            var day = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            var drawn = new HashSet<int>();
            var pairs = new HashSet<(int, int)>();
            for (int i = 0; i < 366; i++)
            {
                DailyChallengeContent c = dm.RandomChallengeContent(day.AddDays(i));
                drawn.Add(c.Buff);
                drawn.Add(c.Debuff);
                pairs.Add((c.Buff, c.Debuff));
            }

            var daily = CsvManager.Instance.GetCsvCharacterSkillDic.Values.Where(s => s.is_daily).ToList();
            Assert.Equal(daily.Select(s => s.id).OrderBy(i => i), drawn.OrderBy(i => i));
            // A row whose class reads its value shows the number.
            Assert.All(daily.Where(s => s.value != 0), s => Assert.Matches(@"\d", s.desc));
            Assert.True(pairs.Count > 300, "days repeat the same draw");
            // The same day always draws the same challenge.
            Assert.Equal(dm.RandomChallengeContent(day).Debuff, dm.RandomChallengeContent(day.AddHours(6)).Debuff);
        }

        // ---- enemies by AI type ----

        [Fact]
        public void EnemiesOfEachAITypeChaseHoldOrKeepAway()
        {
            EnterFromCharacterSelect(OpenCharacterSelect(MenuRun.Boot()));
            AIType[] types = { AIType.HoldAttack, AIType.Chase, AIType.ChaseAttack, AIType.ChaseEscapeAttack,
                AIType.ExplosiveBot, AIType.TroubleMaker, AIType.StinkyBug, AIType.ExplosiveChild };
            Assert.True(GameBoot.RunUntil(() => MenuRun.InBattle && types.All(t => EnemyOf(t) != null), 600), "level 1's ai_* formations did not spawn");
            Player p = Player.GetPlayer();
            Dictionary<AIType, float> start = types.ToDictionary(t => t, t => EnemyOf(t).Distance(p));

            GameBoot.RunUntil(() => false, 8 * 60);

            // Hold stays put; the chasers close in, ChaseAttack and the keeper stop near their attack range.
            Assert.Equal(start[AIType.HoldAttack], EnemyOf(AIType.HoldAttack).Distance(p), 2);
            foreach (var t in types.Skip(1))
            {
                Assert.True(EnemyOf(t).Distance(p) < start[t] - 10, t + " did not close in");
            }
            Actor keeper = EnemyOf(AIType.ChaseEscapeAttack);
            Assert.InRange(keeper.Distance(p), keeper.EscapeRange, keeper.AttackRange);

            // The player walks at the keeper: it backs away, so it ends farther from where it stood.
            Vector2 stood = keeper.Pos.ToV2();
            Vector2 dir = stood - p.Pos.ToV2();
            string key = Mathf.Abs(dir.x) > Mathf.Abs(dir.y) ? (dir.x > 0 ? "d" : "a") : (dir.y > 0 ? "w" : "s");
            InputDriver.Press("<Keyboard>/" + key);
            GameBoot.RunUntil(() => false, 90);
            InputDriver.Release("<Keyboard>/" + key);
            GameBoot.RunUntil(() => false, 180);
            Assert.True(Vector2.Dot(keeper.Pos.ToV2() - stood, dir) > 1, "the keeper did not back away");
            Assert.True(keeper.Distance(p) >= keeper.EscapeRange - 1, "keeper at " + keeper.Distance(p) + " moved " + (keeper.Pos.ToV2() - stood));
            Assert.Empty(GameBoot.Errors);
        }

        // ---- buffs the organs put on ----

        // Each ActorBuff class on the buff organ row that names it, fired in battle: an enemy debuff (effect_target
        // 0) by the areas a diffuse trigger under the starting projectile lays along the bullets' flight, a gain
        // (effect_target 1) on the player by the starting attack trigger; its timer ends (the blaze bursts).
        [Theory]
        [InlineData(191, typeof(DotBuff), false)]
        [InlineData(192, typeof(MoveSpeedDown), false)]
        [InlineData(193, typeof(SufferDamageAdd), false)]
        [InlineData(201, typeof(BlazeBuff), false)]
        [InlineData(202, typeof(ExecuteBuff), false)]
        [InlineData(203, typeof(TraumaBuff), false)]
        [InlineData(211, typeof(FreezeBuff), false)]
        [InlineData(212, typeof(GainBuff), true)]
        [InlineData(213, typeof(ImmuneDamage), true)]
        [InlineData(221, typeof(DamageAdd), true)]
        [InlineData(222, typeof(AtkSpeedUp), true)]
        [InlineData(223, typeof(MoveSpeedUp), true)]
        public void EachBuffOrganPutsItsBuffOnItsTarget(int row, Type buff, bool onPlayer)
        {
            Player p = onPlayer ? OrganJobTests.BattleWith((OrganJobTests.StartTrigger, 1, row))
                : OrganJobTests.BattleWith((OrganJobTests.StartProjectile, 0, 91), (pl => OrganJobTests.StartProjectile(pl).GetChildNode[0], 0, row));
            // The organ pick can offer the row: a quality of a WeightSkillNode row.
            Assert.Contains(CsvManager.Instance.GetCsvWeightSkillNodes().Values, w => w.QualityDic.ContainsValue(row));
            var added = new List<ActorBuff>();
            EventHub.I.OnAddActorBuff += b => { if (b.ReleaseNode.ID == row) added.Add(b); };

            Assert.True(OrganJobTests.FightUntil(p, () => added.Count > 0, hit: false), "no buff from row " + row);
            Assert.IsType(buff, added[0]);
            Assert.Equal(onPlayer ? p.TID : 2, added[0].Owner.TID); // actor 2: the enemy FightUntil places
            GameBoot.RunUntil(() => false, 120);
            Assert.True(GameBoot.Errors.Count == 0, string.Join("\n", GameBoot.Errors.Take(3)));
        }
    }
}
