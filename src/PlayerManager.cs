/*
 * Manages the local player's run state by reacting to game events: Init subscribes to input,
 * battle, brain, achievement and reward events, and the handlers either pass input on as EventHub
 * notifications or apply rule changes to the player. Cell, stored cell, tech points, shells, timed
 * shells, door keys, experience and levels are changed here, and most changes are followed by an
 * EventHub notification so listeners can refresh. Skill-node rewards are held as counters of
 * pending selections; each selection uses up one counter and then offers the next batch. Shop
 * purchases charge cell, record the purchase and apply their immediate effects, while
 * RecoverPurchase replays the lasting effects from saved counts. OnUpdate drives the timed-shell
 * countdown every tick.
 */
using Swift;
using System;
using System.Collections.Generic;
using UnityEngine;
using Dradavio.Achievement;
using System.Linq;

namespace Dradavio {
    using SkillNodeFilter = Predicate<(KeyValuePair<int, CsvSkillNode>, SkillBigNodeType, SkillColor)>;

    [Unique]
    public class PlayerManager : Swift.Component, IUpdate {
        /// <summary>
        /// Set to this instance in Init; other code reaches the manager through it, so it is null
        /// until Init has run.
        /// </summary>
        public static PlayerManager I;

        /// <summary>
        /// Resolved again through Player.GetPlayer() on every access, so nothing is cached here and
        /// each use sees whatever player is current at that moment.
        /// </summary>
        public Player Me { get { return Player.GetPlayer(); } }

        /// <summary>
        /// Source of the skill and potion rolls; assigned in Init, so the reroll and reward methods
        /// that use it depend on Init having run.
        /// </summary>
        RandomManager RM;
        BattleSummaryManager BSM;

        public override void Init() {
            base.Init();
            I = this;
            // Registers for OnUpdate ticks, which drive TempShellCountdown; Close unregisters it.
            GameDriver.I.RegUpdate(this, true);
            RM = GetCom<RandomManager>();
            BSM = GetCom<BattleSummaryManager>();
            EventHub.I.OnDirInput += DirMove;
            EventHub.I.OnNormalAttackInput += NormalAttackInput;
            EventHub.I.OnSpecialAttackInput += SpecialAttackInput;
            EventHub.I.OnDodgeRollInput += DodgeRollInput;
            EventHub.I.OnBattleStarWithLevel += OnBattleStarWithLevel;
            EventHub.I.OnBattleEndWithLevel += OnBattleEndWithLevel;
            EventHub.I.OnFinishAchievement += OnFinishAchievement;
            EventHub.I.OnEndGetReward += OnEndGetReward;
            EventHub.I.OnConnectToBrain += OnConnectToBrain;
            EventHub.I.OnDisconnectFromBrain += OnDisconnectFromBrain;
        }

        /// <summary>
        /// Order matters: cell is added first and then may be erased, so a player with both a
        /// battle-start add scale and CellErase starts the battle with 0 cell.
        /// </summary>
        private void OnBattleStarWithLevel() {
            BattleStartAddCellByCellManagement();
            BattleStartLostCellByCellErase();
        }

        private void BattleStartAddCellByCellManagement() {
            // A scale on the current cell; for example k = 0.2 and Cell = 1000 give num = 200.
            var k = Me.CellManagementAddScaleAtBattleStart;
            if (k > 0) {
                int num = (int)(k * Me.Cell);
                // The cap of 5000 applies before AddCell multiplies by the purchased gain bonus,
                // so with a bonus of 2000 the credited amount can reach 5000 × 1.2 = 6000.
                AddCell(Me, Mathf.Min(num, 5000));
            }
        }

        private void BattleStartLostCellByCellErase() {
            if (Me.CellErase) {
                Me.Cell = 0;
                EventHub.I.NotifyPlayerCellNumUpdated();
            }
            if (Me.RecycleUnConnectNodeAtBattleStart) {
                // Iterates over an array copy, so recycling a node can remove it from the
                // inventory without breaking the enumeration.
                foreach (var node in Me.SkillNodeInventory.ToArray()) {
                    SkillNodeManager.I.RecycleSkillNodeInInventory(Me, node);
                }
                foreach (var node in Me.SkillNodeComponentInventory.ToArray()) {
                    SkillNodeManager.I.RecycleSkillNodeInComponentInventory(Me, node);
                }
            }
        }

        /// <summary>
        /// Runs only after a win, in this order: heal and drop shell, recycle leftover nodes and
        /// add the pass-level reward, bank remained cell, pay the battle-time cell, then reset the
        /// roll count. Banking comes after the recycle step, so anything that step adds to
        /// RemainedCell is banked in the same battle end.
        /// </summary>
        private void OnBattleEndWithLevel(bool win) {
            if (!win) return;
            BattleEndFullHpRemoveShell();
            BattleEndAutoRecycleSkillNode();

            BattleEndStoreRemainedCell();

            BattleEndGainCellByBattleTime();

            ClearRollCount();
        }

        private void BattleEndFullHpRemoveShell() {
            // When the whole game has ended, the player is neither healed nor stripped of shell.
            if (LevelManager.I.GameEnd) return;
            // Adds exactly the missing HP, so HP ends equal to MaxHP; LoseShell(Me.Shell) then
            // brings the shell to 0.
            ActorManager.I.ForceAddHp(Me, Me.MaxHP - Me.HP, false);
            LoseShell(Me.Shell);
        }

        private void BattleEndGainCellByBattleTime() {
            if(Me.GetCellWithBattleTime > 0) {
                // Integer arithmetic with the multiply before the divide, so the fraction is only
                // cut off at the end; for example rate 3 and duration 60000 give 3 × 60000 / 1000
                // = 180, before AddCell applies its bonus.
                AddCell(Me, Me.GetCellWithBattleTime * Me.CurCsvLevel.duration / 1000);
            }
        }

        /// <summary>
        /// Resets the per-level reroll counter; called on a won battle end.
        /// </summary>
        public void ClearRollCount() {
            Me.CurLevelRollCount = 0;
        }

        public override void Close() {
            base.Close();
            GameDriver.I.RegUpdate(this, false);
        }

        /// <summary>
        /// Does not move the player itself: it asks listeners to move to the single point start +
        /// dir, and their callback passes the direction on to OnUpdateDir. It always returns true.
        /// </summary>
        public bool DirMove(Vector2 start, Vector2 dir) {
            var ptTo = start + dir;
            EventHub.I.NotifyStartMove(new List<Vector2> { ptTo }, v => {
                OnUpdateDir(dir.ToDir());
            }, null);
            return true;
        }

        /// <summary>
        /// Stores the new position on the player and logs it as a Vector3.
        /// </summary>
        public void OnUpdatePos(Pos pt) {
            Me.Pos = pt;
            Debug.Log(pt.ToV3());
        }

        void OnUpdateDir(Dir dir) {
        }

        /// <summary>
        /// The relative position of a to p picks the facing, but the result is always applied to Me
        /// through SetPlayerDir; a RelPos other than the four listed leaves the direction
        /// unchanged.
        /// </summary>
        void FaceToTarget(Player p, Actor a) {
            var rp = a.GetRelPos(p);
            if (rp == RelPos.Up) {
                SetPlayerDir(Dir.Up);
            } else if (rp == RelPos.Down) {
                SetPlayerDir(Dir.Down);
            } else if (rp == RelPos.Left) {
                SetPlayerDir(Dir.Left);
            } else if (rp == RelPos.Right) {
                SetPlayerDir(Dir.Right);
            }
        }

        /// <summary>
        /// The field is set before the notification, so listeners read the new Dir from Me.
        /// </summary>
        public void SetPlayerDir(Dir dir) {
            Me.Dir = dir;
            EventHub.I.NotifyUpdateDir(Me);
            OnUpdateDir(dir);
        }

        /// <summary>
        /// Only normal attacks are filtered to the local player; the special attack and dodge
        /// handlers below forward input from any actor.
        /// </summary>
        void NormalAttackInput(Actor actor) {
            if (actor == Me) {
                EventHub.I.NotifyNormalAttack(actor);
            }
        }

        void SpecialAttackInput(Actor actor) {
            EventHub.I.NotifySpecialAttack(actor);
        }

        void DodgeRollInput(Actor actor) {
            EventHub.I.NotifyDodgeRoll(actor);
        }

        /// <summary>
        /// Ignores other actors; the brain argument is not used, so only the skill node is removed
        /// from the player's remould set.
        /// </summary>
        private void OnDisconnectFromBrain(Actor actor, SkillNode node, BrainNode brain) {
            if (actor != Me) return;
            Me.RemoveRemouldSkillNode(node);
        }

        /// <summary>
        /// Counterpart of OnDisconnectFromBrain: a node connected to a brain by the local player is
        /// added to its remould set.
        /// </summary>
        private void OnConnectToBrain(Actor actor, SkillNode node) {
            if (actor != Me) return;
            Me.AddReMouldSkillNode(node);
        }

        #region Potion
        /// <summary>
        /// Adds to the list and notifies, but leaves PotionCount unchanged; RemoveAllPotions resets
        /// both.
        /// </summary>
        public void AddPotion(Potion potion) {
            Me.Potions.Add(potion);
            EventHub.I.NotifyAddPotion(potion);
        }

        public void RemoveAllPotions() {
            // Each potion is detached before the list is cleared, so its OnDetach runs while it is
            // still in Me.Potions.
            foreach (var item in Me.Potions) {
                item.OnDetach();
            }
            Me.Potions.Clear();
            Me.PotionCount = 0;
        }
        #endregion

        /// <summary>
        /// Looks up the emitter row for tid and then equips its default projectile, so two
        /// notifications fire: emitter first, then projectile.
        /// </summary>
        public void EquipEmitter(int tid) {
            if (Me == null) return;
            EventHub.I.NotifyEquipEmitter(Me);
            var emitter = CsvManager.Instance.GetCsvEmitter(tid);
            EquipProjetile(emitter.projectile_default);
        }
        public void EquipProjetile(int tid) {
            if (Me == null) return;
            EventHub.I.NotifyEquipProjectile(Me);
        }

        public void GetDoorKey(int num)
        {
            // The notification goes out before the count changes; the last argument is true here
            // and false in ConsumeDoorKey, marking a gain or a loss.
            EventHub.I.NotifyItemNumChange(9201, num, true);
            Me.DoorKey += num;
            Debug.Log($"获得钥匙,剩余钥匙数量{Me.DoorKey}");
        }

        /// <summary>
        /// Fails without changing anything when the player holds fewer keys than num; holding
        /// exactly num is enough and leaves 0.
        /// </summary>
        public bool ConsumeDoorKey(int num)
        {
            if(Me.DoorKey < num)
            {
                return false;
            }
            EventHub.I.NotifyItemNumChange(9201, num, false);
            Me.DoorKey -= num;
            Debug.Log($"消耗钥匙,剩余钥匙数量{Me.DoorKey}");
            return true;
        }

        #region Chest

        /// <summary>
        /// Returns its input unchanged.
        /// </summary>
        public int CalculateAddTechPointNum(int v) {
            return (v); 
        }
        public int GiveUpSkillReward() 
		{
            return 0;       
        }
        public int GiveUpBronzeReward()
		{
			return 0;
        }

        public int GiveUpSilverReward()
		{
			return 0;
        }

        public int GiveUpGoldReward()
		{
			return 0;
        }

        public int RerollChestCost(ChestType chest) {
            return 0;
        }

        /// <summary>
        /// Valid when the player's tech points are at least the cost for this chest type.
        /// </summary>
        public bool RerollChestValid(ChestType chestType) {
            return Me.TechPoint >= RerollChestCost(chestType);
        }

        public int RerollSkillCost() { 
            return 0;
        }

        public bool RerollSkillValid() {
            return Me.TechPoint >= RerollSkillCost();
        }

        public int InitialSkillNum() { 
            return 0;
        }

        public int UpgradeSkillRewardNum() {
            return 0;
        }

        public int ChestPotionRewardNum() {
            return 0;
        }

        public int BronzeChestDropProbability()
		{
			return 0;
		}

        /// <summary>
        /// Both tech-point helpers let Player do the arithmetic and then notify; CostTechPoint does
        /// no balance check itself, so callers check with RerollSkillValid or RerollChestValid
        /// first.
        /// </summary>
        public void AddTechPoint(int num) {
            Me.AddTechPoint(num);
            EventHub.I.NotifyTechPointUpdated();
        }

        public void CostTechPoint(int num) {
            Me.CostTechPoint(num);
            EventHub.I.NotifyTechPointUpdated();
        }

        public MapActorSkill[] RandomInitialSkill() { 
            // Each rolled id becomes a skill with Me as both arguments; the as cast leaves null in
            // any slot whose skill is not a MapActorSkill.
            return RM.RandomInitialSkill(Me).Map(sid => SkillFactory.I.CreateSkill(sid, Me, Me) as MapActorSkill);
        }

        /// <summary>
        /// On failure, skills stays null and no tech points are charged. On success the order is
        /// charge, cost notification, roll, create, result notification; unlike RandomInitialSkill,
        /// each id goes through GetUpgradeRewardSkillId first.
        /// </summary>
        public bool RerollInitialSkill(out MapActorSkill[] skills) {
            skills = null;
            if (!RerollSkillValid()) return false;
            var rerollCost = RerollSkillCost();
            CostTechPoint(rerollCost);
            EventHub.I.NotifySkillRerollCostUpdated();
            var sids = RM.RandomInitialSkill(Me);
            skills = sids.Map(sid => SkillFactory.I.CreateSkill(GetUpgradeRewardSkillId(sid), Me, Me) as MapActorSkill);
            EventHub.I.NotifyRerollInitialSkill(skills);
            return true;
        }

        public bool RerollSkill(out MapActorSkill[] skills) {
            skills = null;
            if (!RerollSkillValid()) return false;
            var rerollCost = RerollSkillCost();
            CostTechPoint(rerollCost);
            EventHub.I.NotifySkillRerollCostUpdated();
            // The number of skills rolled comes from InitialSkillNum.
            var sids = RM.RandomSkill(Me, InitialSkillNum());
            skills = sids.Map(sid => SkillFactory.I.CreateSkill(GetUpgradeRewardSkillId(sid), Me, Me) as MapActorSkill);
            EventHub.I.NotifyRerollSkills(skills);
            return true;
        }

        /// <summary>
        /// Same pattern as the skill rerolls, but the check and cost use the chest type and the
        /// rolled ids become potions.
        /// </summary>
        public bool RerollPotion(ChestType chestType, out Potion[] potions) {
            potions = null;
            if (!RerollChestValid(chestType)) return false;
            var rerollCost = RerollChestCost(chestType);
            CostTechPoint(rerollCost);
            EventHub.I.NotifyPotionRerollCostUpdated();
            var pids = RM.RandomPotionInChest(Me, chestType);
            potions = pids.Map(pid => PotionFactory.I.CreatePotion(pid));
            EventHub.I.NotifyRerollPotion(potions);
            return true;
        }
		#endregion

		#region Shell
        /// <summary>
        /// The shell is capped at MaxHP, and the notification is sent only on a real change and
        /// carries the actual gain; for example Shell 3, MaxHP 5, add 4 gives Shell 5 and a
        /// notification of 2.
        /// </summary>
        public void AddShell(int shell) {
            var oldShell = Me.Shell;
            Me.Shell += shell;
            Me.Shell = Mathf.Min(Me.Shell, Me.MaxHP);
            if(Me.Shell != oldShell) {
                EventHub.I.NotifyPlayerAddShell(Me.Shell - oldShell);
            }
        }

        /// <summary>
        /// Clamped at 0, but the notification carries the requested amount, not the actual loss;
        /// for example Shell 2 and a loss of 5 give Shell 0 and a notification of 5.
        /// </summary>
        public void LoseShell(int shell) {
            Me.Shell = (Me.Shell - shell).SetMin(0);
            EventHub.I.NotifyPlayerLoseShell(shell);
        }
        #endregion

        #region TempShell
        /// <summary>
        /// Each point of temporary shell is its own queue entry with its own remaining time; adding
        /// 3 with last = 5000 enqueues three entries of 5000.
        /// </summary>
        public void AddTempShell(int shell, float last) {
            for (int i = 0; i < shell; i++) {
                Me.TempShellQueue.Enqueue(last);
            }
            EventHub.I.NotifyPlayerAddTempShell(shell);
        }

        /// <summary>
        /// Removes the oldest entries first; shell must not exceed the queue's Count, because
        /// Queue.Dequeue throws on an empty queue.
        /// </summary>
        public void LoseTempShell(int shell) {
            for (int i = 0; i < shell; i++) {
                Me.TempShellQueue.Dequeue();
            }
            EventHub.I.NotifyPlayerLoseTempShell(shell);
        }

        /// <summary>
        /// time arrives from OnUpdate already scaled by 1000. Returns early when there is no player
        /// or TempShell is 0.
        /// </summary>
        void TempShellCountdown(float time) {
            if (Me == null) return;
            if (Me.TempShell == 0) return;
            var count = Me.TempShellQueue.Count;
            // Rotates the queue once in place: each remaining duration is dequeued, reduced by the
            // elapsed milliseconds and re-enqueued unless it has expired, so the order of entries
            // is kept. Capturing Count first stops the loop from visiting re-enqueued items again.
            int expired = 0;
            for (int i = 0; i < count; i++) {
                var remain = Me.TempShellQueue.Dequeue() - time;
                // An entry that reaches exactly 0 is kept for one more tick. For example entries
                // 100 and 30 with time 50 leave 50 queued, count one expiry and send a single
                // notification for 1.
                if (remain < 0) expired++;
                else Me.TempShellQueue.Enqueue(remain);
            }
            if (expired > 0) {
                EventHub.I.NotifyPlayerLoseTempShell(expired);
            }
        }
        #endregion

        #region Level Up
        /// <summary>
        /// Raises the level by one and grants one level-up node selection; CheckLvUp calls it
        /// repeatedly when one gain covers several levels.
        /// </summary>
        public void LevelUP() {
            if (Me == null) return;
            Me.Level += 1;
            EventHub.I.NotifyOnActorLevelUp(Me, 1);
            AddUpgradeReward();
        }

        public void AddUpgradeReward() {
            // 添加升级可领取数量
            Me.LevelUpSkillNodeSelectChance++;
        }
        public void AddBattleEndReward() {
            // 添加战斗结束可领取数量
            Me.PassLevelSkillNodeSelectChance++;
        }

        /// <summary>
        /// Rolls a batch and offers it as a pass-level reward if one is pending, otherwise as a
        /// level-up reward; pass-level chances are served first. When no chance is left, the rolled
        /// batch is not sent.
        /// </summary>
        public void ProvideSkillNodeRewardRemainds() {
            var skillNodes = RandomManager.Instance.GetRandomSkillNode(Me, RandomManager.Instance.GetLevelUpSkillNodeNum);
            if (Me.PassLevelSkillNodeSelectChance > 0) {
                EventHub.I.NotifyReceivePassLevelReward(skillNodes);
            } else if (Me.LevelUpSkillNodeSelectChance > 0) {
                EventHub.I.NotifyReceiveLevelUpReward(skillNodes);
            }
        }

        /// <summary>
        /// A positive FixedRollCost overrides the formula. Otherwise (level reroll_cost +
        /// difficulty add) × (1 + RerollAddScale), truncated; for example (10 + 2) × 1.25 = 15.
        /// </summary>
        public int GetRerollLevelUpRewardCost() {
            if (Me.FixedRollCost > 0) return Me.FixedRollCost;
            var level = Me.CurLevelCount;
            return (int)((CsvManager.Instance.GetCsvWeightLevelRelated(level).reroll_cost + Me.GetCurLevelDifficutyRollCostAdd()) * (1 + Player.GetPlayer().RerollAddScale));
        }

        /// <summary>
        /// On failure r is "lackofcell" and skillNodes is null. Success charges cell and rolls a
        /// new batch with RefreshRarity, but does not use up a selection chance.
        /// </summary>
        public bool RerollLevelUpReward(out SkillNode[] skillNodes, out string r) {
            skillNodes = null;
            r = null;
             if(!CostCell(Me, GetRerollLevelUpRewardCost()))
            {
                r = "lackofcell";
                return false;
            }
           
            skillNodes = RandomManager.Instance.GetRandomSkillNode(Me, RandomManager.Instance.GetLevelUpSkillNodeNum, Me.RefreshRarity);
            return true;
        }

        /// <summary>
        /// Does nothing without a pending chance. Otherwise it uses one up, grants the node and
        /// immediately offers the next pending batch.
        /// </summary>
        public void SelectLevelUpReward(SkillNode skillNode) {
            if (Me.LevelUpSkillNodeSelectChance <= 0) return;
            Me.LevelUpSkillNodeSelectChance--;
            SkillNodeManager.I.GetNewSkillNode(Me, skillNode);
            ProvideSkillNodeRewardRemainds();
        }

        /// <summary>
        /// Same formula as GetRerollLevelUpRewardCost, so both rerolls cost the same at a given
        /// level.
        /// </summary>
        public int GetRerollPassLevelSkillNodeCost() {
            if (Me.FixedRollCost > 0) return Me.FixedRollCost;
            var level = Me.CurLevelCount;
            return (int)((CsvManager.Instance.GetCsvWeightLevelRelated(level).reroll_cost + Me.GetCurLevelDifficutyRollCostAdd()) * (1 + Player.GetPlayer().RerollAddScale));
        }

        /// <summary>
        /// Like RerollLevelUpReward, including the batch size from GetLevelUpSkillNodeNum.
        /// </summary>
        public bool RerollPassLevelReward(out SkillNode[] skillNodes, out string r) {
            skillNodes = null;
            r = null;
            if(!CostCell(Me, GetRerollPassLevelSkillNodeCost()))
            {
                r = "lackofcell";
                return false;
            }
            skillNodes = RandomManager.Instance.GetRandomSkillNode(Me, RandomManager.Instance.GetLevelUpSkillNodeNum, Me.RefreshRarity);
            return true;
        }

        /// <summary>
        /// Same steps as SelectLevelUpReward, but uses up a pass-level chance.
        /// </summary>
        public void SelectPassLevelReward(SkillNode skillNode) {
            if (Me.PassLevelSkillNodeSelectChance <= 0) return;
            Me.PassLevelSkillNodeSelectChance--;
            SkillNodeManager.I.GetNewSkillNode(Me, skillNode);
            ProvideSkillNodeRewardRemainds();
        }
        #endregion

        #region Reward

        /// <summary>
        /// Handles only the head of Me.Rewards and leaves it in the list; OnEndGetReward removes it
        /// when the player finishes, which gives one reward at a time in list order. Types other
        /// than Skill and Potion show nothing here.
        /// </summary>
        public void StartGetReward() {
            if (Me.Rewards.Count == 0) return;
            var r = Me.Rewards[0];
            switch (r.Type) {
                case ItemType.Skill:
                    GetUpgradeReward();
                    break;
                case ItemType.Potion:
                    GetChestPotionReward(r.ChestType);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Subscribed in Init. Requires a non-empty list, because List.RemoveAt(0) throws on an
        /// empty one; it then starts the next reward or, when none is left, announces that all
        /// rewards are received.
        /// </summary>
        public void OnEndGetReward() {
            Me.Rewards.RemoveAt(0);
            if (Me.Rewards.Count > 0) {
                StartGetReward();
            } else {
                EventHub.I.NotifyReceiveAllReward();
            }
        }

        /// <summary>
        /// An id of 0 leaves a null slot, so positions in skills match positions in sids; other ids
        /// go through GetUpgradeRewardSkillId before creation.
        /// </summary>
        void GetUpgradeReward() {
            var sids = RM.RandomSkill(Me, UpgradeSkillRewardNum());
            var skills = new MapActorSkill[sids.Length];
            for (int i = 0; i < sids.Length; i++) {
                var sid = sids[i];
                if (sid == 0) skills[i] = null;
                else {
                    var skill = SkillFactory.I.CreateSkill(GetUpgradeRewardSkillId(sid), Me, Me) as MapActorSkill;
                    skills[i] = skill;
                }
            }
            EventHub.I.NotifyPlayerUpgradeReward(skills, GiveUpSkillReward());
        }

        void GetChestPotionReward(ChestType chestType) {
            // The first tuple item gives the potion ids, the third is passed on both as the count
            // and as the gu > 0 flag, and the fourth is passed through; the second is not used
            // here.
            var (pids, ct, gu, x) = RandomManager.Instance.RandomChestReward(Player.GetPlayer(), chestType);
            var potions = pids.Map(id => PotionFactory.I.CreatePotion(id));
            EventHub.I.NotifyChestRewardForSelect(potions, chestType, gu > 0, gu, x);
        }

        int GetUpgradeRewardSkillId(int skillid) {
            Debug.LogError("新技能");
			return 0;
        }

        /// <summary>
        /// The level counts as maxed when the level-experience table has no entry for the current
        /// level.
        /// </summary>
        public bool CheckLevelMax() {
            return (!CsvManager.Instance.GetCsvLvExps().ContainsKey(Me.Level));
        }

        /// <summary>
        /// Returns early on no player, a gain of 0 or a maxed level. Otherwise it adds the
        /// experience, notifies, and then lets CheckLvUp apply any level-ups.
        /// </summary>
        public void GetExp(int num) {
            if (Me == null) return;
            if (num == 0) return;
            if (CheckLevelMax()) return;
            Me.Exp += num;
            EventHub.I.NotifyPlayerGetExp(num);
            CheckLvUp();
        }

        void CheckLvUp() {
            // Exp is never subtracted, so table values act as cumulative thresholds, and one gain
            // can give several levels: with 100 for level 1, 250 for level 2 and Exp 260, the loop
            // runs twice. It stops once the table has no entry for the new level.
            while (!CheckLevelMax() && Me.Exp >= CsvManager.Instance.GetLvExp(Me.Level).exp) {
                LevelUP();
            }
        }

        /// <summary>
        /// Leftover nodes are turned into cell first; the pass-level reward is added only when the
        /// level row has a next level other than 0.
        /// </summary>
        void BattleEndAutoRecycleSkillNode() {
            SkillNodeManager.I.TransLevelRemainedToCell(Me);
            if (Me.CurCsvLevel.next_level != 0) {
                AddBattleEndReward();
            }
        }
        #endregion       

        #region Cell

        /// <summary>
        /// The purchased bonus is in ten-thousandths and the result is truncated; for example a
        /// bonus of 2500 on 200 gives 1.25 × 200 = 250, and no purchase gives num unchanged.
        /// </summary>
        public void AddCell(Player player, int num) {
            num = (int)((player.GetPurchasedValue(PurchaseType.GainCellNumIncrease) + 10000) / 10000.0f * num);
            player.AddCell(num);
            EventHub.I.NotifyPlayerCellNumUpdated();
        }

        /// <summary>
        /// Spends nothing and returns false when the balance is short; an exact balance is enough
        /// and leaves 0.
        /// </summary>
        public bool CostCell(Player player, int num) {
            if (player.Cell < num) return false;
            player.CostCell(num);
            EventHub.I.NotifyPlayerCellNumUpdated();
            return true;
        }


        /// <summary>
        /// 购买信息
        /// </summary>
        /// <param name="player"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetPurchaseCost(Player player, int id) {
            // The base cost depends on how many times this item was already bought. Only
            // SkillNodeReward items are discounted, in ten-thousandths; a reduction of 3000 turns
            // 100 into 70.
            var c = player.GetPurchasedCount(id);
            var csv = CsvManager.Instance.GetCsvBattlePurchase(id);
            var cost = csv.CostOnCount(c);
            if (csv.PurchaseType == PurchaseType.SkillNodeReward) {
                var skill_cost_reduce = player.GetPurchasedValue(PurchaseType.SkillNodeRewardCostReduce);
                cost = (int)((10000 - skill_cost_reduce)/10000.0f * cost);
            }
            return cost;
        }

        /// <summary>
        /// Checks run in order, purchase cap and then cell, so r is "maxcount" before "lackofcell"
        /// is considered, and a failure changes nothing. After a success the purchase is recorded
        /// and notified before its effect is applied.
        /// </summary>
        public bool PurchaseInShop(Player player, int id, out string r) {
            r = null;
            var csv = CsvManager.Instance.GetCsvBattlePurchase(id);
            if (player.GetPurchasedCount(id) >= csv.MaxCount) {
                r = "maxcount";
                return false;
            }
            var cost = GetPurchaseCost(player, id);
            if (!CostCell(player, cost)) {
                r = "lackofcell";
                return false;
            }
            player.PurchaseInShop(id);
            EventHub.I.NotifyPurchasedContent(id);
            switch (csv.PurchaseType) {
                case PurchaseType.SkillNodeReward:
                    // Offers a batch for selection; SelectPurchaseSkillNode grants the chosen node
                    // without any chance counter.
                    var skillnode = RandomManager.Instance.GetRandomSkillNode(player, RandomManager.Instance.GetPurchaseSkillNodeNum);
                    EventHub.I.NotifyPurchaseSkillNodeSelection(skillnode);
                    break;
                case PurchaseType.SkillNodeDropIncrease:
                    break;
                case PurchaseType.SkillNodeRarityIncrease:
                    break;
                case PurchaseType.GainCellNumIncrease:
                    break;
                case PurchaseType.SkillNodeRewardCostReduce:
                    break;
                case PurchaseType.NewBrain:
                    // Picks a random Brain-type node id from the node table using the player's
                    // SRandom, and creates it at the player's current level count.
                    var brain_id = CsvManager.Instance.GetCsvSkillnodes().GetRamdomElemWithFilter(kv =>
                        kv.Value.node_big_type == SkillBigNodeType.Brain, player.SRandom).Key;
                    var brain_level = player.CurLevelCount;
                    var node = SkillNodeFactory.I.CreateNode<BrainNode>(brain_id, player.SRandom, brain_level);  // 随机
                    player.Brains.Add(node);
                    EventHub.I.NotifyOnGetNewBrain(node);
                    break;
                case PurchaseType.BrainNodeIncrease:
                    EventHub.I.NotifyOnBrainCapacityAdd();
                    break;
                case PurchaseType.CritIncrease:
                    break;
                case PurchaseType.ExtraMaxHp:
                    // Each purchase adds 1 max HP.
                    ActorManager.I.ActorAddMaxHP(player, 1);
                    break;
                case PurchaseType.MoveSpeedIncrease:
                    // value is in ten-thousandths, so 500 adds 0.05 to the speed scale; the three
                    // cases below apply it the same way.
                    player.ExtraSpeedAddScale += csv.value / 10000.0f;
                    break;
                case PurchaseType.LootCellCopy:
                    break;
                case PurchaseType.LootCellRange:
                    break;
                case PurchaseType.SkillNodeDamageIncrease:
                    break;
                case PurchaseType.CritDamageScaleIncrease:
                    break;
                case PurchaseType.SkillNodeAtkSpeedIncrease:
                    break;
                case PurchaseType.SkillNodeRangeIncrease:
                    break;
                case PurchaseType.MoveSpeedAndDamegeEfficiencyIncrease:
                    player.ExtraSpeedAddScale += csv.value / 10000.0f;
                    break;

                case PurchaseType.EndlessSkillNodeDamageIncrease:
                    break;
                case PurchaseType.EndlessCritDamageScaleIncrease:
                    break;
                case PurchaseType.EndlessMoveSpeedIncrease:
                    player.ExtraSpeedAddScale += csv.value / 10000.0f;
                    break;
                case PurchaseType.EndLessMoveSpeedAndDamegeEfficiencyIncrease:
                    player.ExtraSpeedAddScale += csv.value / 10000.0f;
                    break;
                default:
                    break;
            }
            // Achievements are checked only after a successful purchase.
            AchievementManager.Instance.CheckOnBattlePurchase(id);
            return true;
        }

        /// <summary>
        /// Replays each saved purchase count, one effect per unit: only ExtraMaxHp and the four
        /// speed types change the player here, so one-off effects such as the node offer or a new
        /// brain are not run again. For example a count of 3 for ExtraMaxHp adds 3 max HP.
        /// </summary>
        public void RecoverPurchase(Player player, Dictionary<int, int> data) {
            foreach (var item in data) {
                var id = item.Key;
                var csv = CsvManager.Instance.GetCsvBattlePurchase(id);
                for (int i = 0; i < item.Value; i++) {
                    switch (csv.PurchaseType) {
                        case PurchaseType.SkillNodeReward:
                            break;
                        case PurchaseType.SkillNodeDropIncrease:
                            break;
                        case PurchaseType.SkillNodeRarityIncrease:
                            break;
                        case PurchaseType.GainCellNumIncrease:
                            break;
                        case PurchaseType.SkillNodeRewardCostReduce:
                            break;
                        case PurchaseType.NewBrain:
                            break;
                        case PurchaseType.BrainNodeIncrease:
                            break;
                        case PurchaseType.CritIncrease:
                            break;
                        case PurchaseType.LootCellCopy:
                            break;
                        case PurchaseType.LootCellRange:
                            break;
                        case PurchaseType.SkillNodeDamageIncrease:
                            break;
                        case PurchaseType.CritDamageScaleIncrease:
                            break;
                        case PurchaseType.SkillNodeAtkSpeedIncrease:
                            break;
                        case PurchaseType.SkillNodeRangeIncrease:
                            break;
                        case PurchaseType.EndlessSkillNodeDamageIncrease:
                            break;
                        case PurchaseType.EndlessCritDamageScaleIncrease:
                            break;
                        case PurchaseType.ExtraMaxHp:
                            ActorManager.I.ActorAddMaxHP(player, 1);
                            break;
                        case PurchaseType.MoveSpeedIncrease:
                            player.ExtraSpeedAddScale += csv.value / 10000.0f;
                            break;
                        case PurchaseType.MoveSpeedAndDamegeEfficiencyIncrease:
                            player.ExtraSpeedAddScale += csv.value / 10000.0f;
                            break;
                        case PurchaseType.EndlessMoveSpeedIncrease:
                            player.ExtraSpeedAddScale += csv.value / 10000.0f;
                            break;
                        case PurchaseType.EndLessMoveSpeedAndDamegeEfficiencyIncrease:
                            player.ExtraSpeedAddScale += csv.value / 10000.0f;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same formula as the other reroll costs.
        /// </summary>
        public int GetRerollPurchaseSkillNodeCost() {
            if (Me.FixedRollCost > 0) return Me.FixedRollCost;
            var level = Me.CurLevelCount;
            return (int)((CsvManager.Instance.GetCsvWeightLevelRelated(level).reroll_cost + Me.GetCurLevelDifficutyRollCostAdd()) * (1 + Player.GetPlayer().RerollAddScale));
        }

        /// <summary>
        /// Like the other rerolls, but the batch size comes from GetPurchaseSkillNodeNum.
        /// </summary>
        public bool RerollPurchaseSkillNode(out SkillNode[] skillNodes, out string r) {
            skillNodes = null;
            r = null;
            if(!CostCell(Me, GetRerollPurchaseSkillNodeCost()))
            {
                r = "lackofcell";
                return false;
            }
            skillNodes = RandomManager.Instance.GetRandomSkillNode(Me, RandomManager.Instance.GetPurchaseSkillNodeNum, Me.RefreshRarity);
            return true;
        }

        /// <summary>
        /// Unlike the level rewards, it neither checks nor uses up a counter and does not offer
        /// another batch.
        /// </summary>
        public void SelectPurchaseSkillNode(SkillNode skillNode) {
            SkillNodeManager.I.GetNewSkillNode(Me, skillNode);
        }

        #endregion

        #region ...

        /// <summary>
        /// Delegates to the player without a notification; BattleEndStoreRemainedCell later moves
        /// this pool into stored cell.
        /// </summary>
        public void AddRemainedCell(Player player, int num)
        {
            player.AddRemainedCell(num);
        }

        /// <summary>
        /// Records the raw loot for stats and achievements first. A draw below the LootCellCopy
        /// value (ten-thousandths) doubles the credit, and then up to the same amount is moved from
        /// stored cell into cell. For example loot 10 doubled is 20; with stored 15, 15 is moved,
        /// and each AddCell applies the gain bonus.
        /// </summary>
        public void LootCell(Player player, int loot) {
            player.LootCell(loot);
            AchievementManager.Instance.AddDataStatValue(DataStatType.LootCell, loot);
            var num = loot;
            var loot_cell_copy = player.GetPurchasedValue(PurchaseType.LootCellCopy);
            if (player.SRandom.Next10000() < loot_cell_copy) {
                num *= 2;
            }
            AddCell(player, num); // 加货币
            if (player.StoredCell > 0)
            {
                var cstored = Math.Min(num, player.StoredCell);
                CostStoredCell(player, cstored); // 扣存储货币
                AddCell(player, cstored);
            }
        }

        public void AddStoredCell(Player player, int num)
        {
            player.AddStoredCell(num);
            EventHub.I.NotifyPlayerStoredCellNumUpdated();
        }

        void CostStoredCell(Player player, int num)
        {
            player.CostStoredCell(num);
            EventHub.I.NotifyPlayerStoredCellNumUpdated();
        }

        /// <summary>
        /// Banks the whole remained pool into stored cell and zeroes it, so each battle's remainder
        /// is added only once.
        /// </summary>
        void BattleEndStoreRemainedCell()
        {
            AddStoredCell(Me, Me.RemainedCell);
            Me.RemainedCell = 0;
        }

        /// <summary>
        /// Sums the normal and endless purchased values of the same kind; the leading 0 does not
        /// change the result.
        /// </summary>
        public int GetPurchasedDamageIncrease()
        {
            return 0 + Me.GetPurchasedValue(PurchaseType.SkillNodeDamageIncrease) + Me.GetPurchasedValue(PurchaseType.EndlessSkillNodeDamageIncrease);
        }

        public int GetPurchasedCritDamageIncrease()
        {
            return 0 + Me.GetPurchasedValue(PurchaseType.CritDamageScaleIncrease) + Me.GetPurchasedValue(PurchaseType.EndlessCritDamageScaleIncrease);
        }

        public int GetPurchasedMoveSpeedIncrease()
        {
            // Both combined speed-and-efficiency purchases count toward speed here and toward
            // efficiency in the method below.
            return 0 + Me.GetPurchasedValue(PurchaseType.MoveSpeedIncrease) + Me.GetPurchasedValue(PurchaseType.EndlessMoveSpeedIncrease)
                    + Me.GetPurchasedValue(PurchaseType.MoveSpeedAndDamegeEfficiencyIncrease) + Me.GetPurchasedValue(PurchaseType.EndLessMoveSpeedAndDamegeEfficiencyIncrease);
        }

        public int GetPurchaseDamageEfficiencyIncrease()
        {
            return 0 + Me.GetPurchasedValue(PurchaseType.MoveSpeedAndDamegeEfficiencyIncrease) + Me.GetPurchasedValue(PurchaseType.EndLessMoveSpeedAndDamegeEfficiencyIncrease);
        }

        /// <summary>
        /// These three methods pass straight through to the current player.
        /// </summary>
        public void StartMapLevel(CsvLevel csv, bool newLevel)
        {
            Player.GetPlayer().EnterLevel(csv, newLevel);
        }

        public void StartMapEndlessLevel(CsvLevel csv, bool newLevel)
        {
            Player.GetPlayer().EnterEndlessLevel(csv, newLevel);
        }

        public void FinishMapLevel(bool win)
        {
            Player.GetPlayer().FinishLevel(win);
        }

        void OnFinishAchievement(Achievement.Achievement achievement)
        {
            // The null-conditional skips recording when there is no current player.
            Player.GetPlayer()?.PlayerGameData.Achievements.Add(achievement.ID);
        }
        #endregion

        public void OnUpdate(float deltaTime) {
            // deltaTime is scaled by 1000 before the countdown, the unit the temp-shell durations
            // are counted in.
            TempShellCountdown(deltaTime * 1000);
        }
    }
}
