/*
 * Each test builds a run with NewRun, then drives the screens the way the game does: it raises
 * EventHub's wait-for-next-level, clicks buttons with GameBoot.Click, and presses keys with
 * InputDriver or MenuRun. Private UI state is read by field name through GameBoot.Field. Checks
 * that take frames step Engine or call GameBoot.RunUntil with a frame bound. The helpers build on
 * each other: OpenShopOn and EnterTraining each call OpenLobby first, so a test needs only NewRun
 * before them. Dispose releases any held keys so that no input carries over to the next test.
 */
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
    /// The screens between levels (jobs 14-21, 27): loot review, organ picks, lobby, workshop, shop,
    /// training, training settings, pause, and the brain-tree rules they rest on. Each enters at the
    /// job's own start from a booted game with a run made as the difficulty screen makes it.
    /// </summary>
    public class LobbyJobTests : IDisposable
    {
        public void Dispose()
        {
            // This only releases keys. The booted game and its player are made fresh by the next
            // test's NewRun.
            InputDriver.ReleaseAll();
        }

        /// <summary>
        /// A run made from the start menu on difficulty 1, whose first level (10 s) is played until the game waits
        /// for the next level. Whatever that opened is hidden and nothing is left pending, so each test sets up its
        /// own between-levels state.
        /// </summary>
        private static Player NewRun()
        {
            MenuRun.Boot();
            MenuRun.Enter();
            MenuRun.UntilWaitingForNextLevel();
            UIManager.Instance.HideAllUIContent();
            Player p = Player.GetPlayer();
            // Emptying the loot lists and zeroing both pick chances means the next
            // wait-for-next-level opens neither the review nor a pick unless a test sets them
            // again, which is how OpenLobby reaches the lobby directly.
            p.LevelLooted.Clear();
            p.LevelRemained.Clear();
            p.LevelUpSkillNodeSelectChance = 0;
            p.PassLevelSkillNodeSelectChance = 0;
            return p;
        }

        /// <summary>Nothing pending after a level: the game's own wait-for-next-level opens the lobby.</summary>
        private static UILobby OpenLobby()
        {
            EventHub.I.NotifyWaitForNextLevel();
            // One engine frame is stepped before the lobby is looked up.
            Engine.Step();
            return GameBoot.Active<UILobby>();
        }

        private static string TipText()
        {
            var tip = GameBoot.Active<UIGeneralTip>();
            // Returns null when no tip is showing, so a check can tell "no tip" apart from a tip
            // with different text.
            return tip == null ? null : GameBoot.Field<Text>(tip, "TipText").text;
        }

        private static void ConfirmWindow()
        {
            // This assumes a confirm window is active and clicks its ConfirmBtn.
            GameBoot.Click(MenuRun.BottomBtn(GameBoot.Active<UIGeneralConfirmWindow>(), "ConfirmBtn"));
        }

        /// <summary>A character talent from CharacterSkill.csv, attached as SetTalent attaches one.</summary>
        private static void AddTalent(Player p, int characterSkillId)
        {
            var csv = CsvManager.Instance.GetCsvCharacterSkill(characterSkillId);
            // The skill class is chosen by the row's func_name, and the result is cast to
            // CharacterSkill.
            var skill = (CharacterSkill)SkillFactory.I.CreateMapFuncSkill(csv.func_name, p);
            skill.SetCsvCharacterTalent(csv);
            p.CharacterTalentSkills.Add(skill);
            // Activation is what makes the talent act. For example, talent 5 lowering brain
            // capacity only shows up in UnEffectReason after this call.
            SkillManager.I.ActiveTalentSkill(skill);
        }

        private static SkillNode[] ShownNodes(UISelectSkillNodeReward ui)
        {
            // Tests compare this array by reference, so a reroll shows up as a different array
            // instance.
            return GameBoot.Field<SkillNode[]>(ui, "CurNodes");
        }

        // ---- job 14: level loot review ----

        [Fact]
        public void LootReviewShowsLootedOrgansAndLeftoverCellsThenGoesOnToThePick()
        {
            Player p = NewRun();
            // Nodes of ids 3, 2 and 4 are made. All three are added as left in the level, and then
            // only the first is looted, so the other two count as the leftovers.
            var looted = SkillNodeFactory.I.CreateNode(3, p.SRandom, 1);
            var leftLow = SkillNodeFactory.I.CreateNode(2, p.SRandom, 1);
            var leftHigh = SkillNodeFactory.I.CreateNode(4, p.SRandom, 1);
            SkillNodeManager.I.AddRemainedSkillNode(p, looted);
            SkillNodeManager.I.AddRemainedSkillNode(p, leftLow);
            SkillNodeManager.I.AddRemainedSkillNode(p, leftHigh);
            SkillNodeManager.I.LootNewSkillNode(p, looted);
            // A pass-level pick chance of 1 makes the pick screen follow the review.
            p.PassLevelSkillNodeSelectChance = 1;

            EventHub.I.NotifyWaitForNextLevel();
            var review = GameBoot.Active<UILevelReward>();

            Assert.NotNull(review);
            Assert.Contains(looted, p.SkillNodeInventory);
            // One Low (30) and one High (70) organ were left on the floor.
            Assert.Equal("100", GameBoot.Field<Text>(review, "TransCellText").text);
            // The review's info unit shows the looted organ itself, not a copy.
            Assert.Same(looted, GameBoot.Field<SkillNodeInfoUnit>(review, "SkillNodeInfoUnit").SkillNode);

            // Continue closes the review, and the pick opens because a chance is pending.
            GameBoot.Click(MenuRun.BottomBtn(review, "ContinueBtn"));

            Assert.Null(GameBoot.Active<UILevelReward>());
            Assert.NotNull(GameBoot.Active<UISelectSkillNodeReward>());
        }

        // ---- job 15: choose an organ reward (PassLevel, then LevelUpReward) ----

        [Fact]
        public void PassLevelPickComesFirstThenLevelUpPickThenTheLobby()
        {
            Player p = NewRun();
            p.PassLevelSkillNodeSelectChance = 1;
            // Both chances are set, so two picks open one after the other.
            p.LevelUpSkillNodeSelectChance = 1;
            int owned = p.AllSkillNodes.Count;

            EventHub.I.NotifyWaitForNextLevel();
            var pick = GameBoot.Active<UISelectSkillNodeReward>();
            Assert.NotNull(pick);
            Assert.True(GameBoot.Field<GameObject>(pick, "PassLevelRewardTitleObj").activeSelf);
            // The pass-level pick offers as many nodes as GetLevelUpSkillNodeNum.
            Assert.Equal(RandomManager.Instance.GetLevelUpSkillNodeNum, ShownNodes(pick).Length);
            // Confirming without clicking another card takes the first shown node, as the asserts
            // below check.
            var chosen = ShownNodes(pick)[0];

            GameBoot.Click(MenuRun.BottomBtn(pick, "ConfirmBtn"));

            // Confirming uses up the chance, puts the node in the inventory and raises the owned
            // count by one.
            Assert.Equal(0, p.PassLevelSkillNodeSelectChance);
            Assert.Contains(chosen, p.SkillNodeInventory);
            Assert.Equal(owned + 1, p.AllSkillNodes.Count);
            pick = GameBoot.Active<UISelectSkillNodeReward>();
            Assert.NotNull(pick);
            Assert.True(GameBoot.Field<GameObject>(pick, "LevelUpRewardTitleObj").activeSelf);

            GameBoot.Click(MenuRun.BottomBtn(pick, "ConfirmBtn"));

            // Once both chances are used, the game goes on to the lobby.
            Assert.Equal(0, p.LevelUpSkillNodeSelectChance);
            Assert.Equal(owned + 2, p.AllSkillNodes.Count);
            Assert.Null(GameBoot.Active<UISelectSkillNodeReward>());
            Assert.NotNull(GameBoot.Active<UILobby>());
        }

        [Fact]
        public void RerollCostsTheLevelsCellsAndIsRefusedWhenShortOrForbidden()
        {
            Player p = NewRun();
            p.PassLevelSkillNodeSelectChance = 1;
            EventHub.I.NotifyWaitForNextLevel();
            var pick = GameBoot.Active<UISelectSkillNodeReward>();
            var reroll = GameBoot.Field<Button>(pick, "RerollBtn");
            int cost = PlayerManager.I.GetRerollPassLevelSkillNodeCost();
            // The cost is the level row's reroll_cost plus the difficulty's roll cost add for the
            // current level count.
            Assert.Equal(CsvManager.Instance.GetCsvWeightLevelRelated(p.CurLevelCount).reroll_cost + p.GetCurLevelDifficutyRollCostAdd(), cost);
            Assert.Equal(cost.ToString(), GameBoot.Field<Text>(pick, "RerollCostText").text);

            // Short of cells: the offer stays, nothing is paid.
            p.Cell = cost - 1;
            var offer = ShownNodes(pick);
            GameBoot.Click(reroll);
            // The same reference means the offer array was not replaced.
            Assert.Same(offer, ShownNodes(pick));
            Assert.Equal(cost - 1, p.Cell);
            Assert.Equal("细胞不足提示".Localize(), TipText());

            // Enough: paid once, a new offer, the level's roll count goes up.
            p.Cell = cost + 5;
            GameBoot.Click(reroll);
            Assert.NotSame(offer, ShownNodes(pick));
            Assert.Equal(5, p.Cell);
            Assert.Equal(1, p.CurLevelRollCount);
            Assert.Equal("5", GameBoot.Field<Text>(pick, "CellNumText").text);

            // A character that forbids rerolls pays nothing even with cells.
            p.Cell = cost;
            // With FobidRollNode set, the reroll is refused even though the cells cover the cost.
            p.FobidRollNode = true;
            offer = ShownNodes(pick);
            GameBoot.Click(reroll);
            Assert.Same(offer, ShownNodes(pick));
            Assert.Equal(cost, p.Cell);
        }

        // ---- job 16: the lobby and its buttons ----

        [Fact]
        public void LobbySavesTheRunAndItsButtonsOpenShopAndWorkshop()
        {
            Player p = NewRun();
            string save = Path.Combine(ClientCfg.PERSISTENT_PATH, "save");
            // The save file is removed first, so its presence afterwards proves the lobby wrote
            // it.
            if (File.Exists(save))
            {
                File.Delete(save);
            }

            var lobby = OpenLobby();

            Assert.NotNull(lobby);
            // The label shows the coming level, one more than CurLevelCount.
            Assert.Equal((p.CurLevelCount + 1).ToString(), GameBoot.Field<Text>(lobby, "LevelCountText").text);
            Assert.True(File.Exists(save), "showing the lobby saves the run");

            // The shop replaces the lobby, and its ReturnBtn brings the lobby back.
            MenuRun.ClickLobbyBtn(lobby, "ShopBtn");
            var shop = GameBoot.Active<UIShop>();
            Assert.NotNull(shop);
            Assert.Null(GameBoot.Active<UILobby>());

            GameBoot.Click(MenuRun.BottomBtn(shop, "ReturnBtn"));
            Assert.Null(GameBoot.Active<UIShop>());
            lobby = GameBoot.Active<UILobby>();
            Assert.NotNull(lobby);

            // The workshop opens on top of the lobby.
            MenuRun.ClickLobbyBtn(lobby, "WorkshopBtn");
            Assert.NotNull(GameBoot.Active<UISkillWorkshop>());
            Assert.NotNull(GameBoot.Active<UILobby>());
        }

        [Fact]
        public void NextLevelIsRefusedWhenBattleStartCostsAllHpAndAsksWhenABrainIsParalysed()
        {
            Player p = NewRun();
            var lobby = OpenLobby();

            // A talent costing exactly MaxHP at battle start blocks entry (equal is refused).
            AddTalent(p, 4);
            // Talent 4's battle-start HP loss equals MaxHP exactly.
            Assert.Equal(p.MaxHP, ((IBattleStartLoseHP)p.CharacterTalentSkills.Last()).LoseValue);
            MenuRun.ClickLobbyBtn(lobby, "NextLevelBtn");
            Assert.Equal("血量不足以抵扣的入场提示".Localize(), TipText());
            Assert.NotNull(GameBoot.Active<UILobby>());
            // When refused, only a tip shows: no confirm window opens and the lobby stays.
            Assert.Null(GameBoot.Active<UIGeneralConfirmWindow>());

            // Without it, a brain over its node limit asks before leaving.
            p.CharacterTalentSkills.RemoveAt(p.CharacterTalentSkills.Count - 1);
            AddTalent(p, 5);
            Assert.Equal(BrainUnEffectReason.BrainNodeCapacityLimit, p.Brains[0].UnEffectReason);
            MenuRun.ClickLobbyBtn(lobby, "NextLevelBtn");
            var confirm = GameBoot.Active<UIGeneralConfirmWindow>();
            // The confirm window asks first, so the lobby is still active until it is confirmed.
            Assert.NotNull(confirm);
            Assert.Equal("存在大脑瘫痪提示".Localize(), GameBoot.Field<Text>(confirm, "ContentText").text);
            Assert.NotNull(GameBoot.Active<UILobby>());
        }

        // ---- job 17: organ workshop, connect and disconnect in the brain tree ----

        [Fact]
        public void WorkshopConnectsAnInventoryOrganToTheBrainAndDisconnectsItBack()
        {
            Player p = NewRun();
            var lobby = OpenLobby();
            var organ = SkillNodeFactory.I.CreateNode(3, p.SRandom, 1);
            // GetNewSkillNode puts organ 3 into the inventory, where the workshop lists it.
            SkillNodeManager.I.GetNewSkillNode(p, organ);
            MenuRun.ClickLobbyBtn(lobby, "WorkshopBtn");
            var workshop = GameBoot.Active<UISkillWorkshop>();
            Assert.NotNull(workshop);
            var brain = p.Brains[0];
            // GetComponentsInChildren(true) also returns inactive icons, so the one chosen must be
            // active for the same node.
            var icon = workshop.GetComponentsInChildren<SkillNodeIcon>(true).First(i => i.SkillNode == organ && i.gameObject.activeInHierarchy);
            // Slot 1 is used because slot 0 holds the starting organ.
            var slot = workshop.SkillNodeSlotUnits.First(u => u.EmptyNode.ParentNode == brain && u.EmptyNode.ChildIndex == 1);

            // What dropping the inventory icon on the brain's free slot does.
            Assert.True(workshop.ConnectFromInventory(icon, slot));

            Assert.DoesNotContain(organ, p.SkillNodeInventory);
            Assert.Same(organ, brain.GetChildNode[1]);
            // Once placed in the slot, the organ counts as connected to the brain.
            Assert.True(organ.IsConnectWithBrain);
            Assert.Contains(workshop.SkillNodeIcons, u => u.SkillNode == organ);

            // What dropping the drawn organ on the disconnect area does.
            workshop.DisconnectSkillNode(workshop.SkillNodeIcons.First(u => u.SkillNode == organ), false);

            Assert.Contains(organ, p.SkillNodeInventory);
            Assert.Null(organ.ParentNode);
            Assert.True(brain.GetChildNode[1].IsEmpty());
            Assert.False(organ.IsConnectWithBrain);
            // The drawn icon goes away once the organ is back in the inventory.
            Assert.DoesNotContain(workshop.SkillNodeIcons, u => u.SkillNode == organ);
        }

        [Fact]
        public void BrainOverItsNodeLimitIsParalysedUntilAnOrganIsTakenOff()
        {
            Player p = NewRun();
            var brain = p.Brains[0];
            // The starting organ sits in the brain's slot 0.
            var starter = brain.GetChildNode[0];
            Assert.Equal(BrainUnEffectReason.NormalEffect, brain.UnEffectReason);

            // TypeCapacity -10 on a limit of 10 leaves room for no organ: the starting organ overflows it.
            AddTalent(p, 5);
            Assert.Equal(BrainUnEffectReason.BrainNodeCapacityLimit, brain.UnEffectReason);

            // Taking the starting organ off frees the capacity, and the brain works normally
            // again.
            SkillNodeManager.I.DisconnectSkillNode(p, starter, false);

            Assert.Equal(BrainUnEffectReason.NormalEffect, brain.UnEffectReason);
        }

        // ---- job 18: shop ----

        [Fact]
        public void ShopSellsMoveSpeedAtARisingPriceAndRefusesWhenShortOfCells()
        {
            Player p = NewRun();
            // Row 3 raises ExtraSpeedAddScale. OpenShopOn selects it, so PurchaseBtn buys it.
            var shop = OpenShopOn(p, 3);
            float speed = p.ExtraSpeedAddScale;
            // 25 cells: the first buy costs 10 (25 to 15), the second costs 15 (15 to 0), and a
            // third is refused with 0 cells.
            p.Cell = 25;

            GameBoot.Click(MenuRun.BottomBtn(shop, "PurchaseBtn"));

            // Each buy adds 0.05, compared to 4 decimal places.
            Assert.Equal(speed + 0.05f, p.ExtraSpeedAddScale, 4);
            Assert.Equal(15, p.Cell);
            Assert.Equal("15", GameBoot.Field<Text>(shop, "CellNumText").text);
            Assert.Equal(1, p.GetPurchasedCount(3));
            Assert.Equal(15, PlayerManager.I.GetPurchaseCost(p, 3));

            GameBoot.Click(MenuRun.BottomBtn(shop, "PurchaseBtn"));

            Assert.Equal(speed + 0.1f, p.ExtraSpeedAddScale, 4);
            Assert.Equal(0, p.Cell);

            GameBoot.Click(MenuRun.BottomBtn(shop, "PurchaseBtn"));

            // The refused buy leaves the purchase count at 2 and the speed unchanged.
            Assert.Equal(2, p.GetPurchasedCount(3));
            Assert.Equal(speed + 0.1f, p.ExtraSpeedAddScale, 4);
            Assert.Equal("细胞不足提示".Localize(), TipText());
        }

        [Fact]
        public void ShopOrganPickOpensThePurchasePickAndStopsAtItsMaxWithoutCharging()
        {
            Player p = NewRun();
            // Row 2 is an organ pick that costs 20 cells (100 to 80) and can be bought once.
            var shop = OpenShopOn(p, 2);
            int owned = p.AllSkillNodes.Count;
            p.Cell = 100;

            GameBoot.Click(MenuRun.BottomBtn(shop, "PurchaseBtn"));

            Assert.Equal(80, p.Cell);
            var pick = GameBoot.Active<UISelectSkillNodeReward>();
            Assert.NotNull(pick);
            // A pick bought in the shop hides the level-up times marker.
            Assert.False(GameBoot.Field<GameObject>(pick, "LevelUpRewardTimesObj").activeSelf);
            var chosen = ShownNodes(pick)[0];
            GameBoot.Click(MenuRun.BottomBtn(pick, "ConfirmBtn"));
            Assert.Contains(chosen, p.SkillNodeInventory);
            Assert.Equal(owned + 1, p.AllSkillNodes.Count);
            Assert.Null(GameBoot.Active<UISelectSkillNodeReward>());

            // max 1: a second purchase is refused before any payment.
            Assert.False(PlayerManager.I.PurchaseInShop(p, 2, out string err));
            Assert.Equal("maxcount", err);
            Assert.Equal(80, p.Cell);
            Assert.Equal(1, p.GetPurchasedCount(2));
        }

        private static UIShop OpenShopOn(Player p, int tid)
        {
            MenuRun.ClickLobbyBtn(OpenLobby(), "ShopBtn");
            var shop = GameBoot.Active<UIShop>();
            // The shop's private row list is searched for the row whose TID matches.
            var units = GameBoot.Field<System.Collections.Generic.List<PurchaseContentUnit>>(shop, "purchaseContentUnits");
            var unit = units.First(u => u.TID == tid);
            // The first click on a row selects it.
            GameBoot.Click(GameBoot.Field<Button>(unit, "UnitBtn"));
            Assert.Same(unit, shop.CurUnit);
            return shop;
        }

        // ---- job 19: training room ----

        /// <summary>The lobby's Train button, stepped until the training room shows with its dummy.</summary>
        private static Actor EnterTraining()
        {
            MenuRun.ClickLobbyBtn(OpenLobby(), "TrainLevelBtn");
            Actor dummy = null;
            // The lambda assigns the dummy as soon as it exists. The bound of 600 frames fails the
            // test instead of looping forever.
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UICombatStage>() != null && (dummy = Dummy()) != null, 600), "no training room with its dummy");
            return dummy;
        }

        private static Actor Dummy()
        {
            // The dummy is the alive actor with TID 20025 in the current map scene, or null when
            // none is found.
            return MapSceneManager.CurMapScene.ActorDic.Keys.FirstOrDefault(a => a.TID == 20025 && a.State == ActorState.Alive);
        }

        [Fact]
        public void TrainEntersTheTrainingRoomWhereTheDummyStands()
        {
            Player p = NewRun();
            int entered = 0;
            // This records the difficulty tid of the room that gets created. Training uses 10000.
            EventHub.I.OnCreateLevelByMapRoomData += room =>
            {
                entered = room.CsvDifficulty.tid;
            };

            Actor dummy = EnterTraining();

            Assert.Null(GameBoot.Active<UILobby>());
            Assert.Equal(10000, entered);
            Assert.True(MapSceneManager.CurMapScene.IsTrainMode);
            // Placed by the training map's data, with the HP the training settings choose (VHight at first).
            Assert.Equal(new Vector2(36, 18), dummy.Pos.ToV2());
            Assert.Equal(Team.TrainDummy, dummy.Team);
            // 9999999 is the HP for VHight.
            Assert.Equal(9999999, dummy.HP);

            // Escape ends the training, clears the room and goes back to the lobby.
            InputDriver.Press("<Keyboard>/escape");
            // One step between press and release lets the game see the escape key as held.
            Engine.Step();
            InputDriver.Release("<Keyboard>/escape");
            Assert.True(GameBoot.RunUntil(() => GameBoot.Active<UILobby>() != null, 600), "training did not return to the lobby");
            // The run's player is the same object after training, so the run survives it.
            Assert.Same(p, Player.GetPlayer());
        }

        // ---- job 20: training dummy settings ----

        [Fact]
        public void TrainingSettingsRebuildTheDummyOnARealChangeAndRespawnItAfterADeath()
        {
            Player p = NewRun();
            Actor dummy = EnterTraining();
            int refreshes = 0;
            // Each OnRefreshPuppeg counts one rebuild of the dummy.
            EventHub.I.OnRefreshPuppeg += () => refreshes++;

            // O opens the settings in the training room; HP right wraps from VHight to Low, left back again.
            MenuRun.Press("<Keyboard>/o");
            var ui = GameBoot.Active<UITrainingSetting>();
            GameBoot.Click(GameBoot.Field<Button>(ui, "HPRightBtn"));
            // Low shows 20.
            Assert.Equal("20", GameBoot.Field<Text>(ui, "HPValueText").text);
            GameBoot.Click(GameBoot.Field<Button>(ui, "HPLeftBtn"));
            // Right then left lands back on VHight, so Return sees no real change: no refresh and
            // the same dummy.
            GameBoot.Click(GameBoot.Field<Button>(ui, "ReturnBtn"));
            Assert.Equal(0, refreshes);
            Assert.Same(dummy, Dummy());

            MenuRun.Press("<Keyboard>/o");
            ui = GameBoot.Active<UITrainingSetting>();
            GameBoot.Click(GameBoot.Field<Button>(ui, "HPRightBtn"));
            // Low HP and frequency 5 are a real change, so Return fires one refresh.
            GameBoot.Click(GameBoot.Field<Button>(ui, "FrequencyRightBtn"));
            Assert.Equal("5", GameBoot.Field<Text>(ui, "FrequencyText").text);
            GameBoot.Click(GameBoot.Field<Button>(ui, "ReturnBtn"));
            Assert.Equal(1, refreshes);
            Assert.Null(GameBoot.Active<UITrainingSetting>());
            Actor low = null;
            Assert.True(GameBoot.RunUntil(() => (low = Dummy()) != null, 120), "the dummy was not rebuilt");
            Assert.NotSame(dummy, low);
            // The rebuilt dummy has the 20 HP of Low.
            Assert.Equal(20, low.HP);

            // Killed, it stands again after the chosen 5 s.
            DamageCalc.Excute(p, low, 1000);
            Assert.Null(Dummy());
            // At 60 frames a second, 240 frames is 4 s and the next 120 end at 6 s, which brackets
            // the 5 s respawn.
            Assert.False(GameBoot.RunUntil(() => Dummy() != null, 240));
            Assert.True(GameBoot.RunUntil(() => Dummy() != null, 120), "the dummy did not come back");
            Assert.Equal(new Vector2(36, 18), Dummy().Pos.ToV2());
        }

        // ---- job 21: pause menu ----

        [Fact]
        public void EscapeInTheLobbyPausesAndReturnToMainEndsTheRunAtTheStartMenu()
        {
            Player p = NewRun();
            OpenLobby();
            bool stopped = false;
            EventHub.I.OnManuallyStopGame += () => stopped = true;

            // Press and release both happen before the frame is stepped, and the pause screen
            // still opens on that step.
            InputDriver.Press("<Keyboard>/escape");
            InputDriver.Release("<Keyboard>/escape");
            Engine.Step();
            var pause = GameBoot.Active<UIPause>();
            Assert.NotNull(pause);

            GameBoot.Click(GameBoot.Field<DradavioButton>(pause, "ContinueBtn"));
            Assert.Null(GameBoot.Active<UIPause>());

            // The pause screen is shown directly through UIManager. The false argument is passed
            // as it stands.
            pause = UIManager.Instance.ShowUIContent<UIPause>("UIPause");
            pause.ShowUI(false);
            GameBoot.Click(GameBoot.Field<DradavioButton>(pause, "ReturnToMainBtn"));
            ConfirmWindow();

            // Returning to main and confirming raises OnManuallyStopGame, clears the player and
            // shows the start menu.
            Assert.True(stopped);
            Assert.Null(Player.GetPlayer());
            Assert.NotNull(GameBoot.Active<UIStartGame>());
            Assert.Null(GameBoot.Active<UILobby>());
        }

        [Fact]
        public void GiveUpOutsideBattleReportsALossAndAnEndlessRunPastFifteenLevelsAWin()
        {
            Player p = NewRun();
            OpenLobby();
            var results = new System.Collections.Generic.List<bool>();
            // Each battle result's win flag is collected in order.
            EventHub.I.OnBattleResult += (win, hint) => results.Add(win);

            var pause = UIManager.Instance.ShowUIContent<UIPause>("UIPause");
            pause.ShowUI(false);
            GameBoot.Click(GameBoot.Field<DradavioButton>(pause, "GiveUpBtn"));
            // Giving up in the lobby of a normal run reports a loss.
            ConfirmWindow();

            p.EndlessMode = true;
            p.CurLevelCount = 15;
            // Endless mode with CurLevelCount 15 and the level finished makes giving up report a
            // win.
            p.CurLevelFinished = true;
            pause = UIManager.Instance.ShowUIContent<UIPause>("UIPause");
            pause.ShowUI(false);
            GameBoot.Click(GameBoot.Field<DradavioButton>(pause, "GiveUpBtn"));
            ConfirmWindow();

            Assert.Equal(new[] { false, true }, results);
            Assert.Null(GameBoot.Active<UILobby>());
        }

        // ---- job 27: organs built from the table, and the connect rules ----

        [Fact]
        public void OrgansAreBuiltFromTheirTableRowAndConnectOnlyWhereTheRulesAllow()
        {
            Player p = NewRun();
            var brain = p.Brains[0];
            var direct = SkillNodeFactory.I.CreateNode(4, p.SRandom, 1);
            var other = SkillNodeFactory.I.CreateNode(2, p.SRandom, 1);

            Assert.IsType<BrainNode>(brain);
            Assert.IsType<DirectTriggerNode>(direct);
            // The brain has three child slots, and the direct-trigger organ has two, all of them
            // empty.
            Assert.Equal(3, brain.GetChildNode.Length);
            Assert.Equal(2, direct.GetChildNode.Length);
            Assert.All(direct.GetChildNode, c => Assert.True(c.IsEmpty()));
            // The starting plan put organ 41 in the brain's first slot.
            var starter = brain.GetChildNode[0];
            Assert.Equal(41, starter.CsvSkillNode.id);

            // Each case is refused for its own reason: the brain onto itself, onto its occupied
            // slot 0, with an organ already connected, one organ onto another of the same type,
            // and the brain under its own descendant. Only the last call succeeds, and CanConnect
            // only checks, so nothing is actually connected.
            Assert.Equal(ConnectCheck.ConnectToSelf, brain.CanConnect(brain, 1));
            Assert.Equal(ConnectCheck.ChildExisted, brain.CanConnect(direct, 0));
            Assert.Equal(ConnectCheck.AlreadyConnected, brain.CanConnect(starter, 1));
            Assert.Equal(ConnectCheck.SameNodeType, direct.CanConnect(other, 0));
            Assert.Equal(ConnectCheck.RingConnection, starter.GetChildNode[0].CanConnect(brain, 0));
            Assert.Equal(ConnectCheck.Success, brain.CanConnect(direct, 1));

            // A refused connect leaves the inventory as it was.
            SkillNodeManager.I.GetNewSkillNode(p, other);
            // ConnectFromInventory returns the same ConnectCheck, here for the occupied slot 0.
            Assert.Equal(ConnectCheck.ChildExisted, SkillNodeManager.I.ConnectFromInventory(p, brain, other, 0));
            Assert.Contains(other, p.SkillNodeInventory);
        }
    }
}
